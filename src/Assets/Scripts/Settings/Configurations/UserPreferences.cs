using UnityEngine;

namespace TelraTia.Settings.Configurations
{
	/// <summary>
	/// A utility class for loading and saving user preferences/settings.
	/// </summary>
	public static class UserPreferences
	{
		private const string DEBUG_TAG = "UserPreferences";

		/// <summary>
		/// The four key fields start as null and are only set through the Key properties. Until
		/// they are set, Save logs an error and writes nothing, and TransferValue skips migration
		/// for that setting.
		/// </summary>
		private static string m_MobileDataEnabledKey;
		private static string m_MusicEnabledKey;
		private static string m_SoundEffectsEnabledKey;
		private static string m_VoiceoversEnabledKey;
		/// <summary>
		/// Gets or sets the whether or not advertisements are enabled.
		/// </summary>
		/// 
		/// <value>
		/// Whether or not advertisements are enabled.
		/// </value>
		public static bool AdvertisementsEnabled
		{
			// True if either stored flag is true. Both default to true, so with nothing stored the
			// result is true. Turning ads off needs both flags false, which the setter does.
			get { return AreAdvertisementsEnabled(); }
			set { SetAdvertisementsEnabled(value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the player wants to
		/// download assets using their mobile data.
		/// </summary>
		/// 
		/// <value>
		/// The mobile data is enabled.
		/// </value>
		public static bool MobileDataEnabled
		{
			// Unlike the audio setters, this only stores the value; nothing else is notified apart
			// from the PreferenceSaved listeners.
			get { return Load<bool>(m_MobileDataEnabledKey, Defaults.MOBILE_DATA_ENABLED); }
			set { Save(m_MobileDataEnabledKey, value); }
		}

		/// <summary>
		/// Gets or sets whether or not music is enabled.
		/// </summary>
		/// 
		/// <value>
		/// Whether or not music is enabled.
		/// </value>
		public static bool MusicEnabled
		{
			get { return Load<bool>(m_MusicEnabledKey, Defaults.MUSIC_ENABLED); } 
			// This goes through SetMusicEnabled, so assigning the property also mutes or unmutes
			// music right away. It may also change sound effects.
			set { SetMusicEnabled(value); }
		}

		/// <summary>
		/// Gets or sets whether or not sound effects are enabled.
		/// </summary>
		/// 
		/// <value>
		/// Whether or not sound effects are enabled.
		/// </value>
		public static bool SoundEffectsEnabled
		{
			get { return Load<bool>(m_SoundEffectsEnabledKey, Defaults.SOUND_EFFECTS_ENABLED); }
			set { SetSoundEffectsEnabled(value); }
		}

		/// <summary>
		/// Gets or sets whether or not voiceovers are enabled.
		/// </summary>
		/// 
		/// <value>
		/// Whether or not voiceovers are enabled.
		/// </value>
		public static bool VoiceoversEnabled
		{
			get { return Load<bool>(m_VoiceoversEnabledKey, Defaults.VOICEOVERS_ENABLED); }
			set { SetVoiceoversEnabled(value); }
		}

		/// <summary>
		/// Gets or sets the key for saving/loading the <see cref="MobileDataEnabled"/> preference.
		/// </summary>
		/// 
		/// <value>
		/// The mobile data enabled key used to save/load the <see cref="MobileDataEnabled"/> preference.
		/// </value>
		public static string MobileDataEnabledKey
		{
			get { return m_MobileDataEnabledKey; }
			set { m_MobileDataEnabledKey = value; }
		}

		/// <summary>
		/// Gets or sets the key for saving/loading the <see cref="MusicEnabled"/> preference.
		/// </summary>
		/// 
		/// <value>
		/// The music enabled key used to save/load the <see cref="MusicEnabled"/> preference.
		/// </value>
		public static string MusicEnabledKey
		{
			get { return m_MusicEnabledKey; }
			set { m_MusicEnabledKey = value; }
		}

		/// <summary>
		/// Gets or sets the key for saving/loading the <see cref="SoundEffectsEnabled"/> preference.
		/// </summary>
		/// 
		/// <value>
		/// The sound effects enabled key used to save/load the <see cref="SoundEffectsEnabled"/> preference.
		/// </value>
		public static string SoundEffectsEnabledKey
		{
			get { return m_SoundEffectsEnabledKey; }
			set { m_SoundEffectsEnabledKey = value; }
		}

		/// <summary>
		/// Gets or sets the key for saving/loading the <see cref="VoiceoversEnabled"/> preference.
		/// </summary>
		/// 
		/// <value>
		/// The voiceovers enabled key used to save/load the <see cref="VoiceoversEnabled"/> preference.
		/// </value>
		public static string VoiceoversEnabledKey
		{
			get { return m_VoiceoversEnabledKey; }
			set { m_VoiceoversEnabledKey = value; }
		}

		/// <summary>
		/// Event for when a user preference has been deleted.
		/// </summary>
		public static event System.Action<string>         PreferenceDeleted = delegate { };

		/// <summary>
		/// Event for when a user preference has been loaded.
		/// </summary>
		public static event System.Action<string, object> PreferenceLoaded = delegate { };

		/// <summary>
		/// Event for when a user preference has been saved.
		/// </summary>
		public static event System.Action<string, object> PreferenceSaved = delegate { };

		/// <summary>
		/// Deletes the user preference specified by the key.
		/// </summary>
		/// 
		/// <param name="key">
		/// The unique key used to reference the user preference.
		/// </param>
		public static void Delete(string key)
		{
			SaveManager.Instance.Remove(key);
			PreferenceDeleted(key);
		}

		/// <summary>
		/// Loads user preferences.
		/// </summary>
		public static void Load()
		{
			// Migration must run first so the getters below read the values copied from the legacy
			// keys rather than the defaults.
			TransferLegacySettings();

			// Call the set methods here instead of accessing the boolean directly.
			SetMusicEnabled(MusicEnabled);
			SetSoundEffectsEnabled(SoundEffectsEnabled);
			SetVoiceoversEnabled(VoiceoversEnabled);
		}

		/// <summary>
		/// Loads the user preference of the specified type referenced by the given key
		/// and returns it using the specified default value if no user preference could
		/// be found using the key.
		/// </summary>
		/// 
		/// <typeparam name="T">
		/// The type of user preference to load.
		/// </typeparam>
		/// 
		/// <param name="key">
		/// The unique key used to reference the user preference.
		/// </param>
		/// 
		/// <param name="defaultValue">
		/// The default value to return if no user preference can be found using the
		/// given key.
		/// </param>
		/// 
		/// <returns>
		/// The user preference referenced by the given key.
		/// </returns>
		public static T Load<T>(string key, object defaultValue = null)
		{
			// A null default falls back to default(T), so a string preference defaults to null.
			// Unboxing needs an exact type match: passing an int default such as 1 for T = bool
			// throws InvalidCastException.
			object value = (defaultValue != null) ? defaultValue : default(T);
			System.Type type = typeof(T);

			if (type == typeof(bool))
			{
				value = SaveManager.Instance.Load(key, (bool)value);
			}
			else if (type == typeof(float))
			{
				value = SaveManager.Instance.Load(key, (float)value);
			}
			else if (type == typeof(int))
			{
				value = SaveManager.Instance.Load(key, (int)value);
			}
			else if (type == typeof(string))
			{
				value = SaveManager.Instance.Load(key, (string)value);
			}
			else
			{
				// For unsupported types nothing is read. The default is still returned, and
				// PreferenceLoaded is still raised.
				Debudge.LogErrorFormat(DEBUG_TAG, "Unable to load object of type \"{0}\".", type.Name);
			}

			// Raised on every read, including each property getter call.
			PreferenceLoaded(key, value);
			return (T)value;
		}

		/// <summary>
		/// Saves the given user preference using the specified key.
		/// </summary>
		/// 
		/// <param name="key">
		/// The unique key used to reference the user preference.
		/// </param>
		/// 
		/// <param name="value">
		/// The user preference to save.
		/// </param>
		public static void Save(string key, object value)
		{
			// A null or empty key, or a null value, returns before storage and before
			// PreferenceSaved is raised.
			if (string.IsNullOrEmpty(key))
			{
				Debudge.LogErrorFormat(DEBUG_TAG, "Key is null or empty.");
				return;
			}

			if (value == null)
			{
				Debudge.LogErrorFormat(DEBUG_TAG, "Value for key \"{0}\" is null.", key);
				return;
			}

			if (value != null)
			{
				System.Type type = value.GetType();

				// Matching is on the exact runtime type, so double, long or enum values fall
				// through to the error branch.
				if (type == typeof(bool))
				{
					SaveManager.Instance.Save(key, (bool)value);
				}
				else if (type == typeof(float))
				{
					SaveManager.Instance.Save(key, (float)value);
				}
				else if (type == typeof(int))
				{
					SaveManager.Instance.Save(key, (int)value);
				}
				else if (type == typeof(string))
				{
					SaveManager.Instance.Save(key, (string)value);
				}
				else
				{
					Debudge.LogErrorFormat(DEBUG_TAG, "Unable to save object of type \"{0}\".", type.Name);
				}
			}

			// Raised for any non-null value with a non-empty key, whichever branch ran above.
			PreferenceSaved(key, value);
		}

		/// <summary>
		/// Gets whether or not advertisements are enabled.
		/// </summary>
		/// 
		/// <returns>
		/// Whether or not advertisements are enabled.
		/// </returns>
		private static bool AreAdvertisementsEnabled()
		{
			bool isEnabled = false;
			isEnabled |= Load<bool>("AdvertisementPromoKey", true);
			isEnabled |= Load<bool>("PromoPopup", true);
			return isEnabled;
		}

		/// <summary>
		/// Sets whether or not advertisements are enabled.
		/// </summary>
		/// 
		/// <param name="isEnabled">
		/// The enabled/disabled state.
		/// </param>
		private static void SetAdvertisementsEnabled(bool isEnabled)
		{
			// Both keys are written with the same value so that the OR in AreAdvertisementsEnabled
			// reads it back unchanged.
			Save("AdvertisementPromoKey", isEnabled);
			Save("PromoPopup", isEnabled);
		}

		/// <summary>
		/// Sets whether or not music is enabled.
		/// </summary>
		private static void SetMusicEnabled(bool isEnabled)
		{
			Save(m_MusicEnabledKey, isEnabled);
			AudioManager.Instance.MuteMusic(!isEnabled);
			// When sound effects share the music key, the single stored value controls both, so
			// the effects mute follows music.
			if (m_SoundEffectsEnabledKey == m_MusicEnabledKey)
			{
				SetSoundEffectsEnabled(isEnabled);
			}
		}

		/// <summary>
		/// Sets whether or not sound effects are enabled.
		/// </summary>
		private static void SetSoundEffectsEnabled(bool isEnabled)
		{
			Save(m_SoundEffectsEnabledKey, isEnabled);
			AudioManager.Instance.MuteSFX(!isEnabled);
		}

		/// <summary>
		/// Sets whether or not voiceovers are enabled.
		/// </summary>
		private static void SetVoiceoversEnabled(bool isEnabled)
		{
			Save(m_VoiceoversEnabledKey, isEnabled);
			AudioManager.Instance.EnableVO(isEnabled);
			// The voiceover manager keeps its own flag as well, so both it and the audio manager
			// are updated.
			SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.IsEnabled = isEnabled;
		}

		/// <summary>
		/// Transfers legacy settings to the new save key format.
		/// </summary>
		private static void TransferLegacySettings()
		{
			TransferValue<bool>(LegacyKeys.MOBILE_DATA_ENABLED, m_MobileDataEnabledKey, Defaults.MOBILE_DATA_ENABLED);
			TransferValue<bool>(LegacyKeys.MUSIC_ENABLED, m_MusicEnabledKey, Defaults.MUSIC_ENABLED);
			TransferValue<bool>(LegacyKeys.SOUND_EFFECTS_ENABLED, m_SoundEffectsEnabledKey, Defaults.SOUND_EFFECTS_ENABLED);
			TransferValue<bool>(LegacyKeys.VOICEOVERS_ENABLED, m_VoiceoversEnabledKey, Defaults.VOICEOVERS_ENABLED);
		}

		/// <summary>
		/// Transfers the user preferences from the given legacy key to the new save key format.
		/// </summary>
		/// 
		/// <param name="fromKey">
		/// The unique key used to reference the user preference from the legacy key format.
		/// </param>
		/// 
		/// <param name="toKey">
		/// The unique key used to reference the user preference in the new save key format.
		/// </param>
		/// 
		/// <param name="defaultValue">
		/// The default value to return if no user preference can be found using the
		/// given key.
		/// </param>
		private static void TransferValue<T>(string fromKey, string toKey, object defaultValue)
		{
			// Migration runs only when the legacy key exists in PlayerPrefs and a new key has been
			// set. Deleting the legacy key afterwards means each value is copied at most once, and
			// later launches skip it.
			if (PlayerPrefs.HasKey(fromKey) && !string.IsNullOrEmpty(toKey))
			{
				T value = Load<T>(fromKey, defaultValue);
				Save(toKey, value);
				Delete(fromKey);
			}
		}

		/// <summary>
		/// The default values to use for specific key types.
		/// </summary>
		private static class Defaults
		{
			public const bool ADVERTISEMENTS_ENABLED  = true;
			/// <summary>
			/// Downloading over mobile data stays off until the player turns it on. The audio
			/// settings default to on.
			/// </summary>
			public const bool MOBILE_DATA_ENABLED     = false;
			public const bool MUSIC_ENABLED           = true;
			public const bool SOUND_EFFECTS_ENABLED   = true;
			public const bool VOICEOVERS_ENABLED      = true;
		}

		/// <summary>
		/// Legacy keys for user preferences.
		/// </summary>
		private static class LegacyKeys
		{
			public const string ADVERTISEMENTS_ENABLED  = "isAdvertisementEnabled";
			public const string MOBILE_DATA_ENABLED     = "isCellDataEnabled";
			public const string MUSIC_ENABLED           = "isMusicOn";
			public const string SOUND_EFFECTS_ENABLED   = "isSFXOn";
			public const string VOICEOVERS_ENABLED      = "isVOSFXOn";
		}
	}
}
