using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
	/// <summary>
	/// A collection that plays one of its voiceovers, picked at random, each time it is played
	/// (never the same one twice in a row when it holds more than one).
	/// </summary>
	[CreateAssetMenu(fileName = "RandomVoiceover", menuName = "ScriptableObjects/Voiceovers/RandomVoiceover", order = 1)]
	public class RandomVoiceover : VoiceoverResourceCollection
	{
		/// <summary>
		/// What the disable duration applies to once a voiceover of the collection has played.
		/// </summary>
		public enum eDisableMode
		{
			/// <summary>The whole collection is disabled.</summary>
			ALL,
			/// <summary>Only the voiceover that just played is disabled.</summary>
			INDIVIDUAL,
		}

		[SerializeField]
		[Tooltip("Disable the whole collection, or only the voiceover that played, for the disable duration.")]
		protected eDisableMode m_DisableMode = eDisableMode.ALL;

		public eDisableMode DisableMode
		{
			get { return m_DisableMode; }
			set { m_DisableMode = value; }
		}

		/// <summary>
		/// A voiceover of the collection picked at random, other than <see cref="VoiceoverResourceCollection.Current"/>
		/// when there is a choice.
		/// </summary>
		public override VoiceoverResource Next
		{
			get
			{
				int count = m_Voiceovers.Count;
				if (count == 0)
				{
					return null;
				}

				int currentIndex = IndexOf(m_Current);
				int index = Random.Range(0, count);
				if (count > 1 && index == currentIndex)
				{
					index = (index + Random.Range(1, count)) % count;
				}

				return m_Voiceovers[index];
			}
		}
	}
}
