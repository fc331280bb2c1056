using System;
using System.Collections;
using System.Collections.Generic;

namespace TelraTia.Configurations.JSON
{
	/// <summary>
	/// A URL that depends on a key (language, platform ...): a key → URL map read from JSON, with the
	/// <see cref="DEFAULT_KEY"/> entry used when the current key has none.
	/// </summary>
	[Serializable]
	public abstract class UrlMap
	{
		/// <summary>
		/// Key of the URL used when the current key has none.
		/// </summary>
		public const string DEFAULT_KEY = "DEFAULT";

		private Dictionary<string, string> m_Urls = new Dictionary<string, string>();

		public UrlMap()
		{
		}

		/// <summary>
		/// The URL of the current key, else the default URL, else an empty string.
		/// </summary>
		public string Url
		{
			get
			{
				string url;
				string key = GetKey();
				if (!string.IsNullOrEmpty(key) && m_Urls.TryGetValue(key, out url) && !string.IsNullOrEmpty(url))
				{
					return url;
				}

				if (m_Urls.TryGetValue(DEFAULT_KEY, out url) && url != null)
				{
					return url;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Replaces the URLs with the key → URL entries of the given hashtable.
		/// </summary>
		public void Load(Hashtable hashtable)
		{
			if (hashtable == null)
			{
				return;
			}

			m_Urls.Clear();
			foreach (DictionaryEntry entry in hashtable)
			{
				string key = entry.Key as string;
				string url = entry.Value as string;
				if (!string.IsNullOrEmpty(key) && url != null)
				{
					m_Urls[key] = url;
				}
			}
		}

		/// <summary>
		/// The key of the URL to use now.
		/// </summary>
		protected virtual string GetKey()
		{
			return DEFAULT_KEY;
		}
	}
}
