using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
	/// <summary>
	/// A single-clip voiceover. Its clip is the one set on the asset; without one, the clip named like the asset is
	/// loaded from the voiceover audio folder (from the current language's folder first when the AudioManager uses
	/// localized voiceovers).
	/// </summary>
	[CreateAssetMenu(fileName = "Voiceover", menuName = "ScriptableObjects/Voiceovers/Voiceover", order = 0)]
	public class Voiceover : VoiceoverResource
	{
		/// <summary>
		/// Resources paths of the voiceover clips: by name, and by language code then name.
		/// </summary>
		protected const string CLIP_PATH = "Audio/VO/{0}";
		protected const string LOCALIZED_CLIP_PATH = "Audio/VO/{0}/{1}";

		[SerializeField]
		[Tooltip("The clip to play. If empty, the clip named like this asset is loaded from Resources.")]
		[Header("Voiceover")]
		protected AudioClip m_AudioClip;

		#region VoiceoverResource

		public override void OnStarted()
		{
		}

		public override void OnEnded()
		{
		}

		protected override AudioClip GetAudioClip()
		{
			if (m_AudioClip == null)
			{
				return LoadAudioClip(name);
			}

			return m_AudioClip;
		}

		#endregion

		/// <summary>
		/// Loads the clip with the given name, from the current language's folder first when localized voiceovers are used.
		/// </summary>
		protected static AudioClip LoadAudioClip(string clipName)
		{
			if (string.IsNullOrEmpty(clipName))
			{
				return null;
			}

			AudioClip clip = null;
			if (!AudioManager.IsInstanceNull && AudioManager.Instance.UseLocalizedVO)
			{
				clip = Resources.Load<AudioClip>(string.Format(LOCALIZED_CLIP_PATH, LocalizationManager.Instance.Language, clipName));
			}

			if (clip == null)
			{
				clip = Resources.Load<AudioClip>(string.Format(CLIP_PATH, clipName));
			}

			return clip;
		}
	}
}
