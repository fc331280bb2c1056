using System;
using UnityEngine;

using TelraTia.JsonUtilities;

namespace TelraTia.Configurations
{
	/// <summary>
	/// A configuration asset: its serialized values are the defaults, overridden on <see cref="Load"/> by the JSON
	/// document of its <see cref="Key"/> (the data server's saved copy when there is one, else the file shipped in
	/// Resources/DataServer). Listeners learn of new values through <see cref="UpdatedFromServer"/>.
	/// </summary>
	public abstract class DynamicConfiguration : ScriptableObject
	{
		#region Member Declarations

		private event Action<DynamicConfiguration> m_UpdatedFromServer;

		#endregion

		#region Properties

		/// <summary>
		/// Raised when this configuration has new values from the server (or from a configuration it includes).
		/// </summary>
		public event Action<DynamicConfiguration> UpdatedFromServer
		{
			add { m_UpdatedFromServer += value; }
			remove { m_UpdatedFromServer -= value; }
		}

		/// <summary>
		/// Key of the JSON document of this configuration; the document holds the values under the same key.
		/// </summary>
		protected abstract string Key { get; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the JSON document of <see cref="Key"/> over the current values.
		/// </summary>
		public virtual void Load()
		{
			string key = Key;
			if (string.IsNullOrEmpty(key))
			{
				return;
			}

			JSONFile jsonFile = CreateInstance<JSONFile>();
			jsonFile.name = key;
			jsonFile.Initialize(JSONFile.DefaultPathWithKey(key));

			LoadFromJsonFile(jsonFile);

			DestroyImmediate(jsonFile);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Reads this configuration's values from the given document.
		/// </summary>
		protected abstract void LoadFromJsonFile(JSONFile jsonFile);

		/// <summary>
		/// Raises <see cref="UpdatedFromServer"/> for this configuration; also the handler of the
		/// UpdatedFromServer events of the configurations this one includes.
		/// </summary>
		protected void SendUpdatedFromServerNotification(DynamicConfiguration configuration)
		{
			if (m_UpdatedFromServer != null)
			{
				m_UpdatedFromServer(this);
			}
		}

		#endregion
	}
}
