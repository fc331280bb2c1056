using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
	/// <summary>
	/// A voiceover made of several voiceovers, of which one (<see cref="Current"/>) plays at a time.
	/// The VoiceoverManager keeps one ManagedVoiceover per collection while it is in use.
	/// </summary>
	public abstract class VoiceoverResourceCollection : VoiceoverResource
	{
		[SerializeField]
		[Tooltip("The voiceovers of this collection.")]
		[Header("Voiceover Collection")]
		protected List<VoiceoverResource> m_Voiceovers = new List<VoiceoverResource>();

		protected VoiceoverResource m_Current;

		#region Properties

		/// <summary>
		/// The voiceover of the collection that plays now.
		/// </summary>
		public virtual VoiceoverResource Current
		{
			get { return m_Current; }
			set { m_Current = value; }
		}

		/// <summary>
		/// The voiceover of the collection to play after <see cref="Current"/>.
		/// </summary>
		public abstract VoiceoverResource Next { get; }

		#endregion

		/// <summary>
		/// Index of the given voiceover in the collection (by reference: two voiceovers with the same settings
		/// compare equal), or -1.
		/// </summary>
		protected int IndexOf(VoiceoverResource voiceover)
		{
			for (int i = 0; i < m_Voiceovers.Count; ++i)
			{
				if (ReferenceEquals(m_Voiceovers[i], voiceover))
				{
					return i;
				}
			}
			return -1;
		}

		#region VoiceoverResource

		public override void OnStarted()
		{
			if (!ReferenceEquals(m_Current, null))
			{
				m_Current.OnStarted();
			}
		}

		public override void OnEnded()
		{
			if (!ReferenceEquals(m_Current, null))
			{
				m_Current.OnEnded();
			}
		}

		protected override AudioClip GetAudioClip()
		{
			return ReferenceEquals(m_Current, null) ? null : m_Current.AudioClip;
		}

		#endregion
	}
}
