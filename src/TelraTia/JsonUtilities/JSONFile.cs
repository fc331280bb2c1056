using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// A JSON document whose root is an object, read from a file, from a Resources text asset or from a string.
	/// Files named by key (level data, "Configurations" ...) ship under Resources/DataServer/&lt;key&gt;; a copy
	/// received from the data server is kept at &lt;persistentDataPath&gt;/DataServer/&lt;key&gt;.json and is used instead when present.
	/// </summary>
	public class JSONFile : ScriptableObject
	{
		#region Constants

		/// <summary>
		/// Folder of the keyed JSON files, in Resources and under the persistent data path.
		/// </summary>
		public const string FOLDER = "DataServer";
		public const string EXTENSION = ".json";

		#endregion

		#region Private Fields

		private Hashtable m_Values = new Hashtable();
		private string m_Path = string.Empty;

		#endregion

		#region Public Properties

		/// <summary>
		/// The root object of the document.
		/// </summary>
		public Hashtable Values
		{
			get { return m_Values; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Path of the JSON file for <paramref name="key"/>: the copy saved from the data server when there is one
		/// (unless <paramref name="bundledOnly"/>), else the Resources path of the file shipped with the game.
		/// </summary>
		public static string DefaultPathWithKey(string key, bool bundledOnly = false)
		{
			if (!bundledOnly)
			{
				string savedPath = Path.Combine(Path.Combine(Application.persistentDataPath, FOLDER), key + EXTENSION);
				if (File.Exists(savedPath))
				{
					return savedPath;
				}
			}
			return FOLDER + "/" + key;
		}

		/// <summary>
		/// Reads the document at <paramref name="path"/>: a file on disk, else a Resources text asset.
		/// A missing or invalid document leaves the file empty.
		/// </summary>
		public void Initialize(string path)
		{
			m_Path = path ?? string.Empty;

			string json = null;
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
			{
				json = File.ReadAllText(path);
			}
			else if (!string.IsNullOrEmpty(path))
			{
				string resourcePath = path.EndsWith(EXTENSION) ? path.Substring(0, path.Length - EXTENSION.Length) : path;
				TextAsset asset = Resources.Load<TextAsset>(resourcePath);
				if (asset != null)
				{
					json = asset.text;
				}
			}

			if (json == null)
			{
				Debug.LogWarning(string.Format("JSONFile: nothing to read at \"{0}\".", path));
				m_Values = new Hashtable();
				return;
			}

			ParseFromString(json);
		}

		/// <summary>
		/// Reads the document from <paramref name="json"/>; text that is not a JSON object leaves the file empty.
		/// </summary>
		public void ParseFromString(string json)
		{
			m_Values = BudgeJson.jsonDecode(json) as Hashtable;
			if (m_Values == null)
			{
				if (!string.IsNullOrEmpty(json))
				{
					Debug.LogWarning(string.Format("JSONFile: \"{0}\" does not hold a JSON object.", string.IsNullOrEmpty(m_Path) ? name : m_Path));
				}
				m_Values = new Hashtable();
			}
		}

		public bool ContainsKey(string key)
		{
			return key != null && m_Values.ContainsKey(key);
		}

		/// <summary>
		/// The value under <paramref name="key"/> (Hashtable, ArrayList, string, double, bool), or <paramref name="defaultValue"/>.
		/// </summary>
		public object GetObjectValue(string key, object defaultValue = null)
		{
			return ContainsKey(key) ? m_Values[key] : defaultValue;
		}

		/// <summary>
		/// The keys of the root object.
		/// </summary>
		public List<string> GetAllKeys()
		{
			List<string> keys = new List<string>();
			foreach (object key in m_Values.Keys)
			{
				keys.Add(key.ToString());
			}
			return keys;
		}

		#endregion
	}
}
