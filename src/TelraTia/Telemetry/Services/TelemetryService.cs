using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Telemetry.Services
{
	/// <summary>
	/// Base of an analytics back-end (Flurry, Mixpanel, Swrve ...): timed events and user properties.
	/// Put on the telemetry wrapper's object, it receives the timed events once initialized and enabled.
	/// </summary>
	public abstract class TelemetryService : MonoBehaviour
	{
		#region Protected fields

		protected bool m_IsInitialized = false;

		protected bool m_IsEnabled = true;

		protected bool m_IsDebugEnabled = false;

		protected bool m_IsLoggingEnabled = false;

		/// <summary>
		/// The save key prefix of what the service keeps.
		/// </summary>
		protected string m_SaveManagerKey = string.Empty;

		#endregion

		#region Public properties

		/// <summary>
		/// The service name.
		/// </summary>
		public abstract string Name { get; }

		public bool IsInitialized
		{
			get { return m_IsInitialized; }
		}

		public bool IsEnabled
		{
			get { return m_IsEnabled; }
			set { m_IsEnabled = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes the service.
		/// </summary>
		/// <param name="saveManagerKey">The save key prefix of what the service keeps.</param>
		public virtual void Initialize( string saveManagerKey )
		{
			m_SaveManagerKey = saveManagerKey ?? string.Empty;
			m_IsInitialized = true;
		}

		public abstract void StartTimedEvent( string eventName, Dictionary<string, string> parameters = null );

		public abstract void EndTimedEvent( string eventName, Dictionary<string, string> parameters = null );

		public abstract void SetUserProperty( string key, string value );

		public abstract void RemoveUserProperty( string key );

		/// <summary>
		/// Sends the current user properties.
		/// </summary>
		public abstract void UpdateUserProperties();

		#endregion
	}
}
