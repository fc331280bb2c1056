using System;
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

namespace TelraTia.Voiceovers
{
	/// <summary>
	/// The runtime state of one play of a <see cref="VoiceoverResource"/>: the AudioSource it plays on, its callbacks
	/// and the timers the <see cref="VoiceoverManager"/> advances (delay, playback and disable time).
	/// </summary>
	public class ManagedVoiceover
	{
		#region Member Declarations

		private VoiceoverResource m_Resource;
		private AudioSource m_AudioSource;
		private AudioClip m_PlayingClip;

		private bool m_IsPlaying = false;
		private bool m_IsPaused = false;

		private float m_PlaybackTime = 0f;
		private float m_DelayTime = 0f;
		private float m_DisableTime = 0f;

		/// <summary>
		/// Called when the voiceover starts (also when it is ignored, right before it ends).
		/// </summary>
		public Action<VoiceoverResource> OnStart;

		/// <summary>
		/// Called when the voiceover ends, is stopped or is ignored.
		/// </summary>
		public Action<VoiceoverResource> OnEnd;

		public Action<VoiceoverResource> OnPause;

		public Action<VoiceoverResource> OnResume;

		/// <summary>
		/// Called when another voiceover interrupts this one.
		/// </summary>
		public Action<VoiceoverResource> OnInterrupt;

		/// <summary>
		/// Called when the voiceover is not played (disabled, or a voiceover of equal or higher priority is playing).
		/// </summary>
		public Action<VoiceoverResource> OnIgnore;

		#endregion

		public ManagedVoiceover(VoiceoverResource resource)
		{
			m_Resource = resource;
		}

		#region Properties

		public VoiceoverResource Resource
		{
			get { return m_Resource; }
		}

		/// <summary>
		/// The source the clip plays on.
		/// </summary>
		public AudioSource AudioSource
		{
			get { return m_AudioSource; }
			set { m_AudioSource = value; }
		}

		/// <summary>
		/// Whether the voiceover has been started and its clip has not reached its end (a paused one is playing).
		/// </summary>
		public bool IsPlaying
		{
			get { return m_IsPlaying && m_PlaybackTime < PlaybackDuration; }
		}

		/// <summary>
		/// Seconds the clip has played for.
		/// </summary>
		public float PlaybackTime
		{
			get { return m_PlaybackTime; }
			set { m_PlaybackTime = value; }
		}

		public float PlaybackDuration
		{
			get { return m_Resource != null ? m_Resource.PlaybackDuration : 0f; }
		}

		/// <summary>
		/// Seconds the voiceover has waited for before being played.
		/// </summary>
		public float DelayTime
		{
			get { return m_DelayTime; }
			set { m_DelayTime = value; }
		}

		public float DelayDuration
		{
			get { return m_Resource != null ? m_Resource.DelayDuration : 0f; }
		}

		/// <summary>
		/// Seconds the voiceover has been disabled for since it started.
		/// </summary>
		public float DisableTime
		{
			get { return m_DisableTime; }
			set { m_DisableTime = value; }
		}

		public float DisableDuration
		{
			get { return m_Resource != null ? m_Resource.DisableDuration : 0f; }
		}

		public float PostPlaybackDelayDuration
		{
			get { return m_Resource != null ? m_Resource.PostPlaybackDelayDuration : 0f; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Puts the resource's clip on the AudioSource and plays it.
		/// </summary>
		public void Play()
		{
			m_IsPlaying = true;
			m_IsPaused = false;
			m_PlayingClip = m_Resource != null ? m_Resource.AudioClip : null;

			if (m_AudioSource != null && m_PlayingClip != null)
			{
				m_AudioSource.Stop();
				m_AudioSource.clip = m_PlayingClip;
				m_AudioSource.loop = false;
				m_AudioSource.Play();
			}
		}

		public void Pause()
		{
			if (m_IsPlaying && !m_IsPaused)
			{
				m_IsPaused = true;
				if (IsOnAudioSource())
				{
					m_AudioSource.Pause();
				}
				Invoke(OnPause);
			}
		}

		public void Resume()
		{
			if (m_IsPlaying && m_IsPaused)
			{
				m_IsPaused = false;
				if (IsOnAudioSource())
				{
					m_AudioSource.UnPause();
				}
				Invoke(OnResume);
			}
		}

		/// <summary>
		/// Stops the clip if this voiceover is the one playing on the AudioSource.
		/// </summary>
		public void Stop()
		{
			if (m_IsPlaying)
			{
				if (IsOnAudioSource())
				{
					m_AudioSource.Stop();
				}

				m_IsPlaying = false;
				m_IsPaused = false;
				m_PlayingClip = null;

				if (m_Resource != null)
				{
					m_Resource.OnEnded();
				}
			}
		}

		/// <summary>
		/// Ends the play in progress, if any, and zeroes the timers, ready for another play.
		/// </summary>
		public void Reset()
		{
			if (m_IsPlaying && m_Resource != null)
			{
				m_Resource.OnEnded();
			}

			m_IsPlaying = false;
			m_IsPaused = false;
			m_PlayingClip = null;
			m_PlaybackTime = 0f;
			m_DelayTime = 0f;
			m_DisableTime = 0f;
		}

		/// <summary>
		/// Stops the voiceover and lets go of its AudioSource. The resource and the callbacks stay, so a voiceover
		/// destroyed while being stopped can still report its end.
		/// </summary>
		public void Destroy()
		{
			Stop();
			m_AudioSource = null;
		}

		public void OnStarted()
		{
			if (m_Resource != null)
			{
				m_Resource.OnStarted();
			}
			Invoke(OnStart);
		}

		public void OnInterrupted()
		{
			Invoke(OnInterrupt);
		}

		public void OnIgnored()
		{
			Invoke(OnIgnore);
		}

		/// <summary>
		/// Two plays are the same voiceover when they play the same resource: the manager finds a voiceover in its
		/// pending, queued and disabled lists by this, so a voiceover played again during its disable period is ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			ManagedVoiceover other = obj as ManagedVoiceover;
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			return ReferenceEquals(other, this) || other.m_Resource == m_Resource;
		}

		public override int GetHashCode()
		{
			return ReferenceEquals(m_Resource, null) ? 0 : m_Resource.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("ManagedVoiceover({0})", m_Resource != null ? m_Resource.Name : "null");
		}

		#endregion

		#region Private Methods

		private bool IsOnAudioSource()
		{
			return m_AudioSource != null && m_PlayingClip != null && m_AudioSource.clip == m_PlayingClip;
		}

		private void Invoke(Action<VoiceoverResource> callback)
		{
			if (callback != null)
			{
				callback(m_Resource);
			}
		}

		#endregion
	}
}
