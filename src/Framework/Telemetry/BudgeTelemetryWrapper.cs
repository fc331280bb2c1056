using System.Collections.Generic;
using System.Globalization;
using TelraTia.Telemetry.Services;
using UnityEngine;

/// <summary>
/// The game's telemetry facade: events, debug reports and timed events go to the analytics sink (AlraRa);
/// timed events also go to the telemetry services (Flurry, Swrve ...) put on the wrapper's object.
/// It also keeps the telemetry context (the screen the user is in).
/// </summary>
public class BudgeTelemetryWrapper : SingletonComponent<BudgeTelemetryWrapper>
{
	#region Constants

	/// <summary>Parameter of an ended timed event: its length in seconds.</summary>
	public const string DURATION_PARAMETER_KEY = "duration";

	/// <summary>Parameter of an event logged while a context is active: the context name.</summary>
	public const string CONTEXT_PARAMETER_KEY = "context";

	#endregion

	#region Private members

	private readonly Dictionary<string, float> m_TimedEventStarts = new Dictionary<string, float>();

	private readonly List<TelemetryContext> m_Contexts = new List<TelemetryContext>();

	#endregion

	#region SingletonComponent

	public override void Clear()
	{
		m_Contexts.Clear();
		m_TimedEventStarts.Clear();
		base.Clear();
	}

	#endregion

	#region Static interface

	/// <summary>
	/// Logs an event.
	/// </summary>
	public static void LogEvent( string eventName, Dictionary<string, string> parameters = null )
	{
		AlraRa.Log( CreateEvent( eventName, parameters, false ) );
	}

	/// <summary>
	/// Logs a debug report.
	/// </summary>
	public static void LogDebug( string eventName, Dictionary<string, string> parameters = null )
	{
		AlraRa.Log( CreateEvent( eventName, parameters, true ) );
	}

	/// <summary>
	/// Starts timing an event (restarts it when it is running).
	/// </summary>
	public static void StartTimedEvent( string eventName, Dictionary<string, string> parameters = null )
	{
		if ( string.IsNullOrEmpty( eventName ) )
		{
			return;
		}

		Instance.m_TimedEventStarts[ eventName ] = Time.realtimeSinceStartup;

		foreach ( TelemetryService service in ActiveServices )
		{
			service.StartTimedEvent( eventName, parameters );
		}
	}

	/// <summary>
	/// Ends a timed event: logs it with its duration. An event that was not started is not logged.
	/// </summary>
	public static void EndTimedEvent( string eventName, Dictionary<string, string> parameters = null )
	{
		float startTime;
		if ( string.IsNullOrEmpty( eventName ) || IsInstanceNull || !Instance.m_TimedEventStarts.TryGetValue( eventName, out startTime ) )
		{
			return;
		}
		Instance.m_TimedEventStarts.Remove( eventName );

		TelemetryEvent timedEvent = CreateEvent( eventName, parameters, false );
		float duration = Mathf.Max( 0f, Time.realtimeSinceStartup - startTime );
		timedEvent.AddParameter( DURATION_PARAMETER_KEY, duration.ToString( "0.00", CultureInfo.InvariantCulture ) );
		AlraRa.Log( timedEvent );

		foreach ( TelemetryService service in ActiveServices )
		{
			service.EndTimedEvent( eventName, parameters );
		}
	}

	#endregion

	#region Contexts

	/// <summary>
	/// Enters a context (the screen the user is in).
	/// </summary>
	public void StartContext( TelemetryContext context )
	{
		if ( context != null )
		{
			m_Contexts.Add( context );
		}
	}

	/// <summary>
	/// Leaves the current context.
	/// </summary>
	public void EndContext()
	{
		if ( m_Contexts.Count > 0 )
		{
			m_Contexts.RemoveAt( m_Contexts.Count - 1 );
		}
	}

	/// <summary>
	/// The current context, or null.
	/// </summary>
	public TelemetryContext GetCurrentContext()
	{
		return m_Contexts.Count > 0 ? m_Contexts[ m_Contexts.Count - 1 ] : null;
	}

	#endregion

	#region Private methods

	private static TelemetryEvent CreateEvent( string eventName, Dictionary<string, string> parameters, bool isDebug )
	{
		TelemetryEvent telemetryEvent = new TelemetryEvent( eventName, parameters, isDebug );

		TelemetryContext context = IsInstanceNull ? null : Instance.GetCurrentContext();
		if ( context != null && !telemetryEvent.Parameters.ContainsKey( CONTEXT_PARAMETER_KEY ) )
		{
			telemetryEvent.AddParameter( CONTEXT_PARAMETER_KEY, context.ContextName );
		}

		return telemetryEvent;
	}

	/// <summary>
	/// The initialized and enabled telemetry services on the wrapper's object.
	/// </summary>
	private static List<TelemetryService> ActiveServices
	{
		get
		{
			List<TelemetryService> services = new List<TelemetryService>();
			if ( !IsInstanceNull )
			{
				foreach ( TelemetryService service in Instance.GetComponents<TelemetryService>() )
				{
					if ( service.IsInitialized && service.IsEnabled )
					{
						services.Add( service );
					}
				}
			}
			return services;
		}
	}

	#endregion
}
