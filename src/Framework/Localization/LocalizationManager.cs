using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TelraTia.JsonUtilities;

/// <summary>
/// The game's localized strings. Picks the language (the one saved in the game, or the device's), loads that
/// language's string table from Resources ("Localization/{LANGUAGE CODE}", a JSON object of key → text) and
/// answers string keys from it.
/// </summary>
public class LocalizationManager
{
	#region Constants

	private const string DEBUG_TAG = "LocalizationManager";

	private const string STRING_TABLE_PATH = "Localization/{0}";

	/// <summary>
	/// Save key of the language chosen in the game.
	/// </summary>
	private const string LANGUAGE_SAVE_KEY = "Language";

	private const string DEFAULT_LANGUAGE_CODE = "EN-US";
	private const SystemLanguage DEFAULT_SYSTEM_LANGUAGE = SystemLanguage.English;

	/// <summary>
	/// The language code of each language the game is in (see the settings' supported languages).
	/// </summary>
	private static readonly Dictionary<SystemLanguage, string> LANGUAGE_CODES = new Dictionary<SystemLanguage, string>()
	{
		{ SystemLanguage.English, DEFAULT_LANGUAGE_CODE },
		{ SystemLanguage.French, "FR-CA" },
	};

	#endregion

	#region Member Declarations

	private static LocalizationManager m_Instance = null;

	private string m_Language = DEFAULT_LANGUAGE_CODE;
	private bool m_UseCustomLocale = false;
	private Hashtable m_Strings = null;

	#endregion

	#region Properties

	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}

	public static LocalizationManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new LocalizationManager();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The code of the current language ("EN-US", "FR-CA").
	/// </summary>
	public string Language
	{
		get { return m_Language; }
	}

	/// <summary>
	/// The current language as a SystemLanguage.
	/// </summary>
	public SystemLanguage CurrentSystemLanguage
	{
		get
		{
			foreach (KeyValuePair<SystemLanguage, string> languageCode in LANGUAGE_CODES)
			{
				if (languageCode.Value == m_Language)
				{
					return languageCode.Key;
				}
			}
			return DEFAULT_SYSTEM_LANGUAGE;
		}
	}

	/// <summary>
	/// When true, the language saved in the game wins over the device's language.
	/// </summary>
	public bool UseCustomLocale
	{
		get { return m_UseCustomLocale; }
		set { m_UseCustomLocale = value; }
	}

	#endregion

	private LocalizationManager()
	{
	}

	#region Public Methods

	/// <summary>
	/// Loads the saved language (when <see cref="UseCustomLocale"/> is set), else the device's language,
	/// falling back to English when the game is not in that language.
	/// </summary>
	public void InitWithSavedLanguage()
	{
		string language = string.Empty;
		if (m_UseCustomLocale)
		{
			language = SaveManager.Instance.Load(LANGUAGE_SAVE_KEY, string.Empty);
		}

		if (string.IsNullOrEmpty(language))
		{
			language = GetLanguageCodeFromSystemLanguage(Application.systemLanguage);
		}

		LoadLanguage(language);
	}

	/// <summary>
	/// The code of the given language, or the default language's code when the game is not in that language.
	/// </summary>
	public string GetLanguageCodeFromSystemLanguage(SystemLanguage systemLanguage)
	{
		string languageCode;
		if (!LANGUAGE_CODES.TryGetValue(systemLanguage, out languageCode))
		{
			languageCode = DEFAULT_LANGUAGE_CODE;
		}
		return languageCode;
	}

	/// <summary>
	/// The text of the given key in the current language, or null when the key has no text.
	/// </summary>
	public string GetLocalizedString(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		if (m_Strings == null)
		{
			LoadLanguage(m_Language);
		}

		string text = m_Strings[key] as string;
		if (text == null)
		{
			Debug.LogWarning(string.Format("[{0}] No \"{1}\" text for key \"{2}\".", DEBUG_TAG, m_Language, key));
		}
		return text;
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Makes the given language current and loads its string table; the default language when it has none.
	/// </summary>
	private void LoadLanguage(string language)
	{
		Hashtable strings = LoadStringTable(language);
		if (strings == null && language != DEFAULT_LANGUAGE_CODE)
		{
			Debug.LogWarning(string.Format("[{0}] No string table for \"{1}\"; using \"{2}\".", DEBUG_TAG, language, DEFAULT_LANGUAGE_CODE));
			language = DEFAULT_LANGUAGE_CODE;
			strings = LoadStringTable(language);
		}

		m_Language = language;
		m_Strings = strings ?? new Hashtable();
	}

	private static Hashtable LoadStringTable(string language)
	{
		if (string.IsNullOrEmpty(language))
		{
			return null;
		}

		TextAsset textAsset = Resources.Load<TextAsset>(string.Format(STRING_TABLE_PATH, language));
		if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
		{
			return null;
		}

		return BudgeJson.jsonDecode(textAsset.text) as Hashtable;
	}

	#endregion
}
