using UnityEngine;

using TelraTia.JsonUtilities;
using TelraTia.Configurations;

namespace TelraTia.Settings.Credits
{
	/// <summary>
	/// The credits text of the settings, read from the "Credits" JSON document ({ "Credits": "text" }).
	/// </summary>
	[CreateAssetMenu(fileName = "CreditsConfiguration", menuName = "ScriptableObjects/Settings/CreditsConfiguration", order = 1)]
	public class CreditsConfiguration : DynamicConfiguration
	{
		private const string DATA_SERVER_CLIENT_KEY = "Credits";

		[SerializeField]
		private string m_Content = string.Empty;

		/// <summary>
		/// The credits text.
		/// </summary>
		public string Content
		{
			get { return m_Content; }
		}

		protected override string Key { get { return DATA_SERVER_CLIENT_KEY; } }

		protected override void LoadFromJsonFile(JSONFile jsonFile)
		{
			if (jsonFile != null && jsonFile.ContainsKey(DATA_SERVER_CLIENT_KEY))
			{
				string content = jsonFile.GetObjectValue(DATA_SERVER_CLIENT_KEY, null) as string;
				if (content != null)
				{
					m_Content = content;
				}
			}
		}
	}
}
