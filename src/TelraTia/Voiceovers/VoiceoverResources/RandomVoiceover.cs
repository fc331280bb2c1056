using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
	/// <summary>
	/// A collection that plays one of its voiceovers, picked at random, each time it is played.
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
		/// A voiceover of the collection picked at random.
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

				return m_Voiceovers[Random.Range(0, count)];
			}
		}
	}
}
