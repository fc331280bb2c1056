using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

using TelraTia.JsonUtilities;

/// <summary>
/// The game's tuning values (reveal levels, hearts, waves, chest costs ...), read from the "Configurations" JSON
/// file: the data server's saved copy when there is one, else the file shipped in Resources/DataServer.
/// Every getter takes the value to use when the file does not hold the key.
/// </summary>
public class ConfigurationManager
{
	#region Constants

	private const string DEBUG_TAG = "ConfigurationManager";

	/// <summary>
	/// Key of the configuration file.
	/// </summary>
	public const string CONFIGURATIONS_KEY = "Configurations";

	#endregion

	#region Member Declarations

	private static ConfigurationManager m_Instance = null;

	private JSONFile m_ConfigurationFile = null;

	#endregion

	#region Properties

	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}

	public static ConfigurationManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new ConfigurationManager();
			}
			return m_Instance;
		}
	}

	#endregion

	private ConfigurationManager()
	{
	}

	#region Public Methods

	/// <summary>
	/// (Re)loads the configuration file.
	/// </summary>
	public void Initialize()
	{
		if (m_ConfigurationFile != null)
		{
			UnityEngine.Object.DestroyImmediate(m_ConfigurationFile);
		}

		m_ConfigurationFile = ScriptableObject.CreateInstance<JSONFile>();
		m_ConfigurationFile.name = CONFIGURATIONS_KEY;
		m_ConfigurationFile.Initialize(JSONFile.DefaultPathWithKey(CONFIGURATIONS_KEY));
	}

	/// <summary>
	/// The raw value of the key (Hashtable, ArrayList, string, double or bool), or <paramref name="defaultValue"/>.
	/// </summary>
	public object GetObjectValue(string key, object defaultValue = null)
	{
		JSONFile configurationFile = GetConfigurationFile();
		if (configurationFile.ContainsKey(key))
		{
			return configurationFile.GetObjectValue(key, defaultValue);
		}
		return defaultValue;
	}

	public float GetFloatValue(string key, float defaultValue)
	{
		object value = GetObjectValue(key, null);
		if (value != null)
		{
			try
			{
				return Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				LogBadValue(key, value, "float");
			}
		}
		return defaultValue;
	}

	public int GetIntValue(string key, int defaultValue)
	{
		object value = GetObjectValue(key, null);
		if (value != null)
		{
			try
			{
				return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				LogBadValue(key, value, "int");
			}
		}
		return defaultValue;
	}

	public bool GetBoolValue(string key, bool defaultValue)
	{
		object value = GetObjectValue(key, null);
		if (value is bool)
		{
			return (bool)value;
		}

		if (value is string)
		{
			bool result;
			if (bool.TryParse((string)value, out result))
			{
				return result;
			}
		}

		if (value is IConvertible && !(value is string))
		{
			try
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0.0;
			}
			catch (Exception)
			{
			}
		}

		if (value != null)
		{
			LogBadValue(key, value, "bool");
		}
		return defaultValue;
	}

	#endregion

	#region Private Methods

	private JSONFile GetConfigurationFile()
	{
		if (m_ConfigurationFile == null)
		{
			Initialize();
		}
		return m_ConfigurationFile;
	}

	private static void LogBadValue(string key, object value, string typeName)
	{
		Debug.LogWarning(string.Format("[{0}] \"{1}\" is not a {2}: {3}", DEBUG_TAG, key, typeName, value));
	}

	#endregion
}
