using System;
using System.Collections.Generic;
using TelraTia.Telemetry.Services.Properties;
using UnityEngine;

namespace TelraTia.Telemetry.Services
{
	/// <summary>
	/// Swrve analytics back-end: timed events and the user properties (the default static and dynamic ones,
	/// plus those set on the service). This build has no Swrve account: what it would send is printed.
	/// </summary>
	public class SwrveTelemetryService : TelemetryService
	{
		#region Constants

		public const string SERVICE_NAME = "Swrve";

		#endregion

		#region Private members

		private static readonly Dictionary<string, string> s_CustomUserProperties = new Dictionary<string, string>();

		#endregion

		#region Public properties

		public override string Name
		{
			get { return SERVICE_NAME; }
		}

		/// <summary>
		/// The user properties as they are now.
		/// </summary>
		public static Dictionary<string, string> UserProperties
		{
			get
			{
				Dictionary<string, string> properties = new Dictionary<string, string>();

				foreach ( KeyValuePair<string, string> property in DefaultStaticUserProperties.KeyValuePairs )
				{
					properties[ property.Key ] = property.Value;
				}

				foreach ( KeyValuePair<string, Func<string>> property in DefaultDynamicUserProperties.KeyValuePairs )
				{
					properties[ property.Key ] = property.Value != null ? property.Value() : string.Empty;
				}

				foreach ( KeyValuePair<string, string> property in s_CustomUserProperties )
				{
					properties[ property.Key ] = property.Value;
				}

				return properties;
			}
		}

		#endregion

		#region TelemetryService

		public override void StartTimedEvent( string eventName, Dictionary<string, string> parameters = null )
		{
			if ( m_IsLoggingEnabled )
			{
				Debug.Log( string.Format( "[{0}] timed event started: {1}", SERVICE_NAME, eventName ) );
			}
		}

		public override void EndTimedEvent( string eventName, Dictionary<string, string> parameters = null )
		{
			if ( m_IsLoggingEnabled )
			{
				Debug.Log( string.Format( "[{0}] timed event ended: {1}", SERVICE_NAME, eventName ) );
			}
		}

		public override void SetUserProperty( string key, string value )
		{
			if ( !string.IsNullOrEmpty( key ) )
			{
				s_CustomUserProperties[ key ] = value;
			}
		}

		public override void RemoveUserProperty( string key )
		{
			if ( !string.IsNullOrEmpty( key ) )
			{
				s_CustomUserProperties.Remove( key );
			}
		}

		public override void UpdateUserProperties()
		{
			if ( m_IsLoggingEnabled )
			{
				Debug.Log( string.Format( "[{0}] user properties: {1}", SERVICE_NAME, UserProperties.Count ) );
			}
		}

		#endregion
	}
}
