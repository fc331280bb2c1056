using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The analytics sink every telemetry call ends in. This build has no analytics back-end: the events are
/// printed to the log and the last ones are kept (<see cref="Events"/>).
/// </summary>
public static class AlraRa
{
	#region Constants

	/// <summary>
	/// How many events are kept.
	/// </summary>
	public const int MAX_KEPT_EVENTS = 1000;

	#endregion

	#region Private members

	private static readonly List<TelemetryEvent> s_Events = new List<TelemetryEvent>();

	#endregion

	#region Public properties

	/// <summary>
	/// The events logged, oldest first (the last <see cref="MAX_KEPT_EVENTS"/>).
	/// </summary>
	public static IList<TelemetryEvent> Events
	{
		get { return s_Events.AsReadOnly(); }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Logs an event.
	/// </summary>
	public static void LogEvent( string eventName, Dictionary<string, string> parameters )
	{
		Log( new TelemetryEvent( eventName, parameters, false ) );
	}

	/// <summary>
	/// Logs an event.
	/// </summary>
	public static void Log( TelemetryEvent telemetryEvent )
	{
		if ( telemetryEvent == null || string.IsNullOrEmpty( telemetryEvent.Name ) )
		{
			return;
		}

		if ( s_Events.Count >= MAX_KEPT_EVENTS )
		{
			s_Events.RemoveAt( 0 );
		}
		s_Events.Add( telemetryEvent );

		Debug.Log( ( telemetryEvent.IsDebug ? "[Telemetry debug] " : "[Telemetry] " ) + telemetryEvent );
	}

	/// <summary>
	/// Forgets the kept events.
	/// </summary>
	public static void Clear()
	{
		s_Events.Clear();
	}

	#endregion
}
