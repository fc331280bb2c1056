using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TelraTia.JsonUtilities;
using TelraTia.Configurations;
using TelraTia.Configurations.JSON;

namespace TelraTia.Settings.Help
{
	/// <summary>
	/// The help section of the settings: the "how to play" entries and the help and FAQ URL (per language),
	/// read from the "Help" JSON document ({ "Help": { "HowToPlay": { ... }, "HelpAndFaqUrl": { "DEFAULT": url, ... } } }).
	/// </summary>
	[CreateAssetMenu(fileName = "HelpConfiguration", menuName = "ScriptableObjects/Settings/HelpConfiguration", order = 2)]
	public class HelpConfiguration : DynamicConfiguration
	{
		private const string DATA_SERVER_CLIENT_KEY = "Help";

		#region Member Declarations

		private IDictionary<string, string> m_HowToPlay = new Dictionary<string, string>();

		private LocalizedUrl m_HelpAndFaqUrl = new LocalizedUrl();

		#endregion

		#region Properties

		/// <summary>
		/// The "how to play" entries (entry key → text).
		/// </summary>
		public IDictionary<string, string> HowToPlay
		{
			get { return m_HowToPlay; }
		}

		/// <summary>
		/// The help and FAQ URL of the current language, else the default one.
		/// </summary>
		public string HelpAndFaqUrl
		{
			get
			{
				string url = m_HelpAndFaqUrl.Url;
				return string.IsNullOrEmpty(url) ? Defaults.HELP_AND_FAQ_URL.Url : url;
			}
		}

		protected override string Key { get { return DATA_SERVER_CLIENT_KEY; } }

		#endregion

		protected override void LoadFromJsonFile(JSONFile jsonFile)
		{
			if (jsonFile == null || !jsonFile.ContainsKey(DATA_SERVER_CLIENT_KEY))
			{
				return;
			}

			Hashtable help = jsonFile.GetObjectValue(DATA_SERVER_CLIENT_KEY, null) as Hashtable;
			if (help == null)
			{
				return;
			}

			Hashtable howToPlay = help[Keys.HOW_TO_PLAY] as Hashtable;
			if (howToPlay != null)
			{
				m_HowToPlay.Clear();
				foreach (DictionaryEntry entry in howToPlay)
				{
					string key = entry.Key as string;
					string text = entry.Value as string;
					if (!string.IsNullOrEmpty(key) && text != null)
					{
						m_HowToPlay[key] = text;
					}
				}
			}

			Hashtable helpAndFaqUrl = help[Keys.HELP_AND_FAQ_URL] as Hashtable;
			if (helpAndFaqUrl != null)
			{
				m_HelpAndFaqUrl.Load(helpAndFaqUrl);
			}
		}

		#region Constants

		public static class Defaults
		{
			/// <summary>
			/// The help and FAQ URL used until one is configured.
			/// </summary>
			public static readonly LocalizedUrl HELP_AND_FAQ_URL = new LocalizedUrl();
		}

		private static class Keys
		{
			public const string HOW_TO_PLAY = "HowToPlay";
			public const string HELP_AND_FAQ_URL = "HelpAndFaqUrl";
		}

		#endregion
	}
}
