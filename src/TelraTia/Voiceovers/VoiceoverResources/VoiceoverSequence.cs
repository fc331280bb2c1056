using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
	/// <summary>
	/// A collection that plays its voiceovers one after the other, in order.
	/// </summary>
	[CreateAssetMenu(fileName = "VoiceoverSequence", menuName = "ScriptableObjects/Voiceovers/VoiceoverSequence", order = 2)]
	public class VoiceoverSequence : VoiceoverResourceCollection
	{
		/// <summary>
		/// The voiceover after <see cref="VoiceoverResourceCollection.Current"/>, or null after the last one.
		/// </summary>
		public override VoiceoverResource Next
		{
			get
			{
				int index = CurrentIndex + 1;
				return index < m_Voiceovers.Count ? m_Voiceovers[index] : null;
			}
		}

		/// <summary>
		/// Whether <see cref="VoiceoverResourceCollection.Current"/> is the last voiceover of the sequence.
		/// </summary>
		public bool IsCurrentLast
		{
			get { return CurrentIndex >= m_Voiceovers.Count - 1; }
		}

		private int CurrentIndex
		{
			get { return IndexOf(m_Current); }
		}

		/// <summary>
		/// Starts the sequence over from its first voiceover.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			m_Current = m_Voiceovers.Count > 0 ? m_Voiceovers[0] : null;
		}
	}
}
