using UnityEngine;
using System.Collections.Generic;

using TelraTia.Settings.Configurations;

/// <summary>
/// Owns the game's audio channels: the music track and its jingles, the one-shot and UI sound effects,
/// the tagged looping sound effects (START, LOOP and END clips) and the narrator source the voiceovers play on.
/// Sound effects can be played from a clip or from their resource name (the SFXData names).
/// </summary>
public class AudioManager : MonoBehaviour
{
	#region Constants

	private const string GAME_OBJECT_NAME = "AudioManager";

	/// <summary>
	/// Resources paths of the audio clips played by name.
	/// </summary>
	private const string SFX_PATH = "Audio/SFX/{0}";
	private const string MUSIC_PATH = "Audio/Music/{0}";
	private const string SETTINGS_CONFIGURATION_PATH = "DynamicConfigs/Settings";

	private const string MAIN_MENU_MUSIC = "MAIN_MENU";

	/// <summary>
	/// The tag of the sub map ambience loop and the clip names it is made of ("SSCICI_RM_BB_AMB_START" ...).
	/// </summary>
	private const string SUB_MAP_AMB_SFX_TAG = "SubMap_Amb";
	private const string SUB_MAP_AMB_START = "SSCICI_RM_{0}_AMB_START";
	private const string SUB_MAP_AMB_LOOP = "SSCICI_RM_{0}_AMB_LOOP";
	private const string SUB_MAP_AMB_END = "SSCICI_RM_{0}_AMB_END";

	/// <summary>
	/// The short name each character's sub map ambience clips use.
	/// </summary>
	private static readonly Dictionary<string, string> SUB_MAP_AMB_CODES = new Dictionary<string, string>()
	{
		{ "STRAWBERRY", "SSC" },
		{ "BLUEBERRY", "BB" },
		{ "CHERRY", "CH" },
		{ "LEMON", "LM" },
		{ "ORANGE", "OR" },
		{ "RASPBERRY", "RB" },
	};

	/// <summary>
	/// Number of sound effect sources made up front; more are added when all of them are busy.
	/// </summary>
	private const int SFX_SOURCE_COUNT = 4;

	#endregion

	#region Looping SFX

	/// <summary>
	/// A tagged looping sound effect: plays its START clip once, then its LOOP clip until stopped, then its END clip.
	/// </summary>
	private class LoopingSFX
	{
		public enum eState
		{
			START,
			LOOP,
			END,
		}

		public string Tag;
		public AudioSource Source;
		public AudioClip StartClip;
		public AudioClip LoopClip;
		public AudioClip EndClip;
		public eState State;
		public bool IsPaused;
	}

	#endregion

	#region Member Declarations

	private static AudioManager m_Instance = null;

	private AudioSource m_MusicSource;
	private AudioSource m_JingleSource;
	private AudioSource m_UISFXSource;
	private AudioSource m_NarratorAudioSource;
	private List<AudioSource> m_SFXSources = new List<AudioSource>();
	private List<AudioSource> m_PausedSFXSources = new List<AudioSource>();

	private Dictionary<string, LoopingSFX> m_LoopingSFX = new Dictionary<string, LoopingSFX>();
	private List<AudioSource> m_FreeLoopingSources = new List<AudioSource>();
	private List<string> m_FinishedLoopingSFXTags = new List<string>();

	private Dictionary<string, AudioClip> m_CachedClips = new Dictionary<string, AudioClip>();

	private bool m_IsMusicMuted = false;
	private bool m_IsMusicPaused = false;
	private bool m_IsSFXMuted = false;
	private bool m_IsVOEnabled = true;
	private bool m_UseLocalizedVO = false;
	private bool m_IsJinglePlaying = false;
	private bool m_ResumeMusicAfterJingle = false;

	#endregion

	#region Properties

	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}

	public static AudioManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// try to find the singleton gameobject in the scene
				GameObject go = GameObject.Find(GAME_OBJECT_NAME);

				// create it
				if (go == null)
				{
					go = new GameObject(GAME_OBJECT_NAME);
				}

				m_Instance = go.GetComponent<AudioManager>();

				// if the gameobject doesn't have the manager, attach it
				if (m_Instance == null)
				{
					m_Instance = go.AddComponent<AudioManager>();
				}

				DontDestroyOnLoad(m_Instance.gameObject);
			}

			return m_Instance;
		}
	}

	/// <summary>
	/// The source the voiceovers play on by default.
	/// </summary>
	public AudioSource NarratorAudioSource
	{
		get
		{
			CreateAudioSources();
			return m_NarratorAudioSource;
		}
	}

	public bool IsMusicMuted { get { return m_IsMusicMuted; } }

	public bool IsSFXMuted { get { return m_IsSFXMuted; } }

	public bool IsVOEnabled { get { return m_IsVOEnabled; } }

	/// <summary>
	/// Whether voiceover clips are taken from the folder of the current language first.
	/// </summary>
	public bool UseLocalizedVO
	{
		get { return m_UseLocalizedVO; }
		set { m_UseLocalizedVO = value; }
	}

	/// <summary>
	/// Whether the music track is playing (a paused track or one held by a jingle is not).
	/// </summary>
	public bool IsPlayingMusic
	{
		get { return m_MusicSource != null && m_MusicSource.clip != null && m_MusicSource.isPlaying; }
	}

	#endregion

	#region Unity Methods

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}

		CreateAudioSources();
	}

	private void Update()
	{
		UpdateJingle();
		UpdateLoopingSFX();
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Prepares the audio channels, loads the settings asset (which hands its preference keys to UserPreferences)
	/// and applies the saved audio preferences (music, sound effects, voiceovers).
	/// </summary>
	public void Initialize()
	{
		CreateAudioSources();
		Resources.Load<SettingsConfiguration>(SETTINGS_CONFIGURATION_PATH);
		UserPreferences.Load();
	}

	#region Music

	/// <summary>
	/// Plays (or resumes) the current music track.
	/// </summary>
	public void PlayMusic()
	{
		CreateAudioSources();
		m_IsMusicPaused = false;

		if (m_IsJinglePlaying)
		{
			// The music comes back once the jingle is over.
			m_ResumeMusicAfterJingle = true;
			return;
		}

		if (m_MusicSource.clip != null && !m_MusicSource.isPlaying)
		{
			m_MusicSource.UnPause();
			if (!m_MusicSource.isPlaying)
			{
				m_MusicSource.Play();
			}
		}
	}

	/// <summary>
	/// Plays the music track of the character's area.
	/// </summary>
	public void PlayCharacterMusic(eCharacterId characterId)
	{
		if (ReferenceEquals(characterId, null))
		{
			return;
		}

		PlayMusicTrack(characterId.ToString());
	}

	/// <summary>
	/// Plays the main menu (world map) music track.
	/// </summary>
	public void PlayMainMenuMusic()
	{
		PlayMusicTrack(MAIN_MENU_MUSIC);
	}

	public void PauseMusic()
	{
		CreateAudioSources();
		m_IsMusicPaused = true;
		m_ResumeMusicAfterJingle = false;

		if (m_MusicSource.isPlaying)
		{
			m_MusicSource.Pause();
		}
	}

	public void StopMusic()
	{
		CreateAudioSources();
		m_IsMusicPaused = false;
		m_ResumeMusicAfterJingle = false;
		m_MusicSource.Stop();
	}

	public void MuteMusic(bool isMuted)
	{
		CreateAudioSources();
		m_IsMusicMuted = isMuted;
		m_MusicSource.mute = isMuted;
		m_JingleSource.mute = isMuted;
	}

	/// <summary>
	/// Plays a jingle over the music: the music holds while the jingle plays and comes back afterwards.
	/// </summary>
	public void PlayJingle(AudioClip jingle)
	{
		if (jingle == null)
		{
			return;
		}

		CreateAudioSources();

		if (!m_IsJinglePlaying)
		{
			m_ResumeMusicAfterJingle = m_MusicSource.isPlaying;
		}

		if (m_MusicSource.isPlaying)
		{
			m_MusicSource.Pause();
		}

		m_JingleSource.clip = jingle;
		m_JingleSource.Play();
		m_IsJinglePlaying = true;
	}

	#endregion

	#region SFX

	/// <summary>
	/// Finds the sound effect clip with the given resource name, or null.
	/// </summary>
	public AudioClip FindSFX(string sfxName)
	{
		return LoadClip(SFX_PATH, sfxName);
	}

	/// <summary>
	/// Plays the sound effect with the given resource name.
	/// </summary>
	/// <param name="sfxName">Name of the clip (see SFXData).</param>
	/// <param name="isLooping">Whether the clip loops until the sound effects are stopped.</param>
	/// <param name="delay">Seconds to wait before playing.</param>
	/// <param name="volume">Volume of the clip.</param>
	public void PlaySFX(string sfxName, bool isLooping = false, float delay = 0f, float volume = 1f)
	{
		AudioClip clip = FindSFX(sfxName);
		PlaySFXClip(clip, isLooping, delay, volume);
	}

	/// <summary>
	/// Plays the given sound effect clip.
	/// </summary>
	/// <param name="clip">The clip.</param>
	/// <param name="delay">Seconds to wait before playing.</param>
	/// <param name="volume">Volume of the clip.</param>
	public void PlaySFX(AudioClip clip, float delay = 0f, float volume = 1f)
	{
		PlaySFXClip(clip, false, delay, volume);
	}

	/// <summary>
	/// Plays one of the given clips, picked at random.
	/// </summary>
	public void PlayRandomSFX(AudioClip[] clips)
	{
		if (clips != null && clips.Length > 0)
		{
			PlaySFX(clips[Random.Range(0, clips.Length)]);
		}
	}

	/// <summary>
	/// Plays one of the sound effects with the given resource names, picked at random.
	/// </summary>
	public void PlayRandomSFX(string[] sfxNames)
	{
		if (sfxNames != null && sfxNames.Length > 0)
		{
			PlaySFX(sfxNames[Random.Range(0, sfxNames.Length)]);
		}
	}

	/// <summary>
	/// Plays a UI sound effect (button, transition).
	/// </summary>
	/// <param name="clip">The clip.</param>
	/// <param name="isOneShot">If true the clip plays over the UI sounds already playing; otherwise it replaces them.</param>
	public void PlayUISFX(AudioClip clip, bool isOneShot)
	{
		if (clip == null)
		{
			return;
		}

		CreateAudioSources();

		if (isOneShot)
		{
			m_UISFXSource.PlayOneShot(clip);
		}
		else
		{
			m_UISFXSource.clip = clip;
			m_UISFXSource.Play();
		}
	}

	/// <summary>
	/// Pauses the sound effects that are playing (not the looping ones, see <see cref="PauseAllLoopingSFX"/>).
	/// </summary>
	public void PauseSFX()
	{
		for (int i = 0; i < m_SFXSources.Count; ++i)
		{
			AudioSource source = m_SFXSources[i];
			if (source.isPlaying)
			{
				source.Pause();
				if (!m_PausedSFXSources.Contains(source))
				{
					m_PausedSFXSources.Add(source);
				}
			}
		}
	}

	/// <summary>
	/// Resumes the sound effects paused by <see cref="PauseSFX"/>.
	/// </summary>
	public void ResumeSFX()
	{
		for (int i = 0; i < m_PausedSFXSources.Count; ++i)
		{
			m_PausedSFXSources[i].UnPause();
		}
		m_PausedSFXSources.Clear();
	}

	/// <summary>
	/// Stops every sound effect that is playing (not the looping ones).
	/// </summary>
	public void StopSFX()
	{
		for (int i = 0; i < m_SFXSources.Count; ++i)
		{
			m_SFXSources[i].Stop();
		}
		m_PausedSFXSources.Clear();
	}

	public void MuteSFX(bool isMuted)
	{
		CreateAudioSources();
		m_IsSFXMuted = isMuted;

		m_UISFXSource.mute = isMuted;
		for (int i = 0; i < m_SFXSources.Count; ++i)
		{
			m_SFXSources[i].mute = isMuted;
		}
		foreach (LoopingSFX loopingSFX in m_LoopingSFX.Values)
		{
			loopingSFX.Source.mute = isMuted;
		}
	}

	#endregion

	#region Looping SFX

	/// <summary>
	/// Plays a looping sound effect under the given tag: the start clip once, then the loop clip until
	/// <see cref="StopLoopingSFX"/>, which plays the end clip. A loop already playing under the tag is replaced.
	/// </summary>
	public void PlayLoopingSFX(string tag, string startSFXName, string loopSFXName, string endSFXName)
	{
		PlayLoopingSFX(tag, FindSFX(startSFXName), FindSFX(loopSFXName), FindSFX(endSFXName), 1f);
	}

	/// <summary>
	/// Plays the loop clip under the given tag until <see cref="StopLoopingSFX"/>.
	/// </summary>
	public void PlayLoopingSFX(string tag, string loopSFXName, float volume = 1f)
	{
		PlayLoopingSFX(tag, null, FindSFX(loopSFXName), null, volume);
	}

	/// <summary>
	/// Stops the looping sound effect of the given tag.
	/// </summary>
	/// <param name="tag">The tag it was played under.</param>
	/// <param name="playEndSFX">Whether its end clip plays; otherwise it stops at once.</param>
	public void StopLoopingSFX(string tag, bool playEndSFX = true)
	{
		LoopingSFX loopingSFX = GetLoopingSFX(tag);
		if (loopingSFX == null)
		{
			return;
		}

		if (playEndSFX && loopingSFX.EndClip != null)
		{
			loopingSFX.IsPaused = false;
			PlayLoopingSFXClip(loopingSFX, loopingSFX.EndClip, false);
			loopingSFX.State = LoopingSFX.eState.END;
		}
		else
		{
			ReleaseLoopingSFX(loopingSFX);
		}
	}

	/// <summary>
	/// Whether a looping sound effect of the given tag is playing (its start or loop part; a paused one counts).
	/// </summary>
	public bool IsLoopingSFXPlaying(string tag)
	{
		LoopingSFX loopingSFX = GetLoopingSFX(tag);
		return loopingSFX != null && loopingSFX.State != LoopingSFX.eState.END;
	}

	public void PauseAllLoopingSFX()
	{
		foreach (LoopingSFX loopingSFX in m_LoopingSFX.Values)
		{
			if (!loopingSFX.IsPaused)
			{
				loopingSFX.IsPaused = true;
				loopingSFX.Source.Pause();
			}
		}
	}

	/// <summary>
	/// Resumes the looping sound effects paused by <see cref="PauseAllLoopingSFX"/>.
	/// </summary>
	public void PlayAllLoopingSFX()
	{
		foreach (LoopingSFX loopingSFX in m_LoopingSFX.Values)
		{
			if (loopingSFX.IsPaused)
			{
				loopingSFX.IsPaused = false;
				loopingSFX.Source.UnPause();
			}
		}
	}

	/// <summary>
	/// Plays the ambience loop of the character's sub map.
	/// </summary>
	public void PlaySubmapAmbSFX(eCharacterId characterId)
	{
		string code;
		if (ReferenceEquals(characterId, null) || !SUB_MAP_AMB_CODES.TryGetValue(characterId.ToString(), out code))
		{
			return;
		}

		PlayLoopingSFX(SUB_MAP_AMB_SFX_TAG,
			string.Format(SUB_MAP_AMB_START, code),
			string.Format(SUB_MAP_AMB_LOOP, code),
			string.Format(SUB_MAP_AMB_END, code));
	}

	/// <summary>
	/// Stops the sub map ambience loop.
	/// </summary>
	public void StopCharacterAmbSFX()
	{
		StopLoopingSFX(SUB_MAP_AMB_SFX_TAG);
	}

	#endregion

	#region Voiceovers

	/// <summary>
	/// Turns the narrator (voiceover) channel on or off.
	/// </summary>
	public void EnableVO(bool isEnabled)
	{
		CreateAudioSources();
		m_IsVOEnabled = isEnabled;
		m_NarratorAudioSource.mute = !isEnabled;
	}

	#endregion

	#endregion

	#region Private Methods

	private void CreateAudioSources()
	{
		if (m_MusicSource != null)
		{
			return;
		}

		m_MusicSource = CreateAudioSource(true);
		m_MusicSource.mute = m_IsMusicMuted;

		m_JingleSource = CreateAudioSource(false);
		m_JingleSource.mute = m_IsMusicMuted;

		m_UISFXSource = CreateAudioSource(false);
		m_UISFXSource.mute = m_IsSFXMuted;

		m_NarratorAudioSource = CreateAudioSource(false);
		m_NarratorAudioSource.mute = !m_IsVOEnabled;

		for (int i = 0; i < SFX_SOURCE_COUNT; ++i)
		{
			m_SFXSources.Add(CreateSFXSource());
		}
	}

	private AudioSource CreateAudioSource(bool isLooping)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = isLooping;
		return source;
	}

	private AudioSource CreateSFXSource()
	{
		AudioSource source = CreateAudioSource(false);
		source.mute = m_IsSFXMuted;
		return source;
	}

	/// <summary>
	/// A sound effect source that is neither playing nor paused; a new one when all are busy.
	/// </summary>
	private AudioSource GetFreeSFXSource()
	{
		CreateAudioSources();

		for (int i = 0; i < m_SFXSources.Count; ++i)
		{
			AudioSource source = m_SFXSources[i];
			if (!source.isPlaying && !m_PausedSFXSources.Contains(source))
			{
				return source;
			}
		}

		AudioSource newSource = CreateSFXSource();
		m_SFXSources.Add(newSource);
		return newSource;
	}

	private void PlaySFXClip(AudioClip clip, bool isLooping, float delay, float volume)
	{
		if (clip == null)
		{
			return;
		}

		AudioSource source = GetFreeSFXSource();
		source.clip = clip;
		source.loop = isLooping;
		source.volume = volume;

		if (delay > 0f)
		{
			source.PlayDelayed(delay);
		}
		else
		{
			source.Play();
		}
	}

	private void PlayMusicTrack(string trackName)
	{
		CreateAudioSources();

		AudioClip clip = LoadClip(MUSIC_PATH, trackName);
		if (clip == null)
		{
			return;
		}

		m_IsMusicPaused = false;

		if (m_MusicSource.clip == clip && (m_MusicSource.isPlaying || m_IsJinglePlaying))
		{
			// Already the current track.
			if (m_IsJinglePlaying)
			{
				m_ResumeMusicAfterJingle = true;
			}
			return;
		}

		m_MusicSource.Stop();
		m_MusicSource.clip = clip;

		if (m_IsJinglePlaying)
		{
			m_ResumeMusicAfterJingle = true;
		}
		else
		{
			m_MusicSource.Play();
		}
	}

	private AudioClip LoadClip(string pathFormat, string clipName)
	{
		if (string.IsNullOrEmpty(clipName))
		{
			return null;
		}

		string path = string.Format(pathFormat, clipName);

		AudioClip clip;
		if (!m_CachedClips.TryGetValue(path, out clip) || clip == null)
		{
			clip = Resources.Load<AudioClip>(path);
			if (clip == null)
			{
				Debug.LogWarning("AudioManager: no audio clip at \"" + path + "\"");
				return null;
			}
			m_CachedClips[path] = clip;
		}

		return clip;
	}

	private void UpdateJingle()
	{
		if (m_IsJinglePlaying && !m_JingleSource.isPlaying)
		{
			m_IsJinglePlaying = false;

			if (m_ResumeMusicAfterJingle && !m_IsMusicPaused && m_MusicSource.clip != null)
			{
				m_MusicSource.UnPause();
				if (!m_MusicSource.isPlaying)
				{
					m_MusicSource.Play();
				}
			}
			m_ResumeMusicAfterJingle = false;
		}
	}

	private LoopingSFX GetLoopingSFX(string tag)
	{
		LoopingSFX loopingSFX = null;
		if (tag != null)
		{
			m_LoopingSFX.TryGetValue(tag, out loopingSFX);
		}
		return loopingSFX;
	}

	private void PlayLoopingSFX(string tag, AudioClip startClip, AudioClip loopClip, AudioClip endClip, float volume)
	{
		if (tag == null || (startClip == null && loopClip == null))
		{
			return;
		}

		LoopingSFX previous = GetLoopingSFX(tag);
		if (previous != null)
		{
			ReleaseLoopingSFX(previous);
		}

		LoopingSFX loopingSFX = new LoopingSFX();
		loopingSFX.Tag = tag;
		loopingSFX.StartClip = startClip;
		loopingSFX.LoopClip = loopClip;
		loopingSFX.EndClip = endClip;
		loopingSFX.Source = GetFreeLoopingSource();
		loopingSFX.Source.volume = volume;
		m_LoopingSFX[tag] = loopingSFX;

		if (startClip != null)
		{
			loopingSFX.State = LoopingSFX.eState.START;
			PlayLoopingSFXClip(loopingSFX, startClip, false);
		}
		else
		{
			loopingSFX.State = LoopingSFX.eState.LOOP;
			PlayLoopingSFXClip(loopingSFX, loopClip, true);
		}
	}

	private void PlayLoopingSFXClip(LoopingSFX loopingSFX, AudioClip clip, bool isLooping)
	{
		AudioSource source = loopingSFX.Source;
		source.Stop();
		source.clip = clip;
		source.loop = isLooping;
		source.mute = m_IsSFXMuted;
		source.Play();
	}

	private AudioSource GetFreeLoopingSource()
	{
		CreateAudioSources();

		AudioSource source;
		if (m_FreeLoopingSources.Count > 0)
		{
			source = m_FreeLoopingSources[m_FreeLoopingSources.Count - 1];
			m_FreeLoopingSources.RemoveAt(m_FreeLoopingSources.Count - 1);
		}
		else
		{
			source = CreateAudioSource(false);
		}
		return source;
	}

	private void ReleaseLoopingSFX(LoopingSFX loopingSFX)
	{
		loopingSFX.Source.Stop();
		loopingSFX.Source.clip = null;
		loopingSFX.Source.loop = false;

		if (!m_FreeLoopingSources.Contains(loopingSFX.Source))
		{
			m_FreeLoopingSources.Add(loopingSFX.Source);
		}

		if (m_LoopingSFX.ContainsKey(loopingSFX.Tag) && m_LoopingSFX[loopingSFX.Tag] == loopingSFX)
		{
			m_LoopingSFX.Remove(loopingSFX.Tag);
		}
	}

	/// <summary>
	/// Moves each looping sound effect from its start clip to its loop clip, and frees the ones whose end clip is over.
	/// </summary>
	private void UpdateLoopingSFX()
	{
		foreach (LoopingSFX loopingSFX in m_LoopingSFX.Values)
		{
			if (loopingSFX.IsPaused || loopingSFX.Source.isPlaying)
			{
				continue;
			}

			if (loopingSFX.State == LoopingSFX.eState.START)
			{
				if (loopingSFX.LoopClip != null)
				{
					loopingSFX.State = LoopingSFX.eState.LOOP;
					PlayLoopingSFXClip(loopingSFX, loopingSFX.LoopClip, true);
				}
				else
				{
					m_FinishedLoopingSFXTags.Add(loopingSFX.Tag);
				}
			}
			else if (loopingSFX.State == LoopingSFX.eState.END)
			{
				m_FinishedLoopingSFXTags.Add(loopingSFX.Tag);
			}
		}

		for (int i = 0; i < m_FinishedLoopingSFXTags.Count; ++i)
		{
			ReleaseLoopingSFX(m_LoopingSFX[m_FinishedLoopingSFXTags[i]]);
		}
		m_FinishedLoopingSFXTags.Clear();
	}

	#endregion
}
