using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Flurry analytics session: started with the application's API key, it times events. This build has no Flurry
/// back-end: the ended timed events are printed and the last ones kept (<see cref="EndedEvents"/>).
/// Calls before <see cref="Initialize"/> are dropped, as there is no session yet.
/// </summary>
public class FlurryTracking : SingletonComponent<FlurryTracking>
{
	#region Constants

	public const int MAX_KEPT_EVENTS = 200;

	#endregion

	#region Private members

	private string m_ApiKey = string.Empty;

	private bool m_IsSessionStarted = false;

	private readonly Dictionary<string, float> m_TimedEventStarts = new Dictionary<string, float>();

	private readonly List<TelemetryEvent> m_EndedEvents = new List<TelemetryEvent>();

	#endregion

	#region Public properties

	public bool IsSessionStarted
	{
		get { return m_IsSessionStarted; }
	}

	public string ApiKey
	{
		get { return m_ApiKey; }
	}

	/// <summary>
	/// The timed events ended in this session, oldest first.
	/// </summary>
	public IList<TelemetryEvent> EndedEvents
	{
		get { return m_EndedEvents.AsReadOnly(); }
	}

	#endregion

	#region SingletonComponent

	public override void Clear()
	{
		m_TimedEventStarts.Clear();
		m_EndedEvents.Clear();
		base.Clear();
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Starts the analytics session.
	/// </summary>
	public void Initialize( string apiKey )
	{
		m_ApiKey = apiKey ?? string.Empty;
		m_IsSessionStarted = !string.IsNullOrEmpty( m_ApiKey );
	}

	public void StartTimedEvent( string eventName, Dictionary<string, string> parameters )
	{
		if ( !m_IsSessionStarted || string.IsNullOrEmpty( eventName ) )
		{
			return;
		}

		m_TimedEventStarts[ eventName ] = Time.realtimeSinceStartup;
	}

	public void EndTimedEvent( string eventName, Dictionary<string, string> parameters )
	{
		float startTime;
		if ( !m_IsSessionStarted || string.IsNullOrEmpty( eventName ) || !m_TimedEventStarts.TryGetValue( eventName, out startTime ) )
		{
			return;
		}
		m_TimedEventStarts.Remove( eventName );

		TelemetryEvent timedEvent = new TelemetryEvent( eventName, parameters, false );
		timedEvent.AddParameter( "duration", Mathf.Max( 0f, Time.realtimeSinceStartup - startTime ).ToString( "0.00", CultureInfo.InvariantCulture ) );

		if ( m_EndedEvents.Count >= MAX_KEPT_EVENTS )
		{
			m_EndedEvents.RemoveAt( 0 );
		}
		m_EndedEvents.Add( timedEvent );

		Debug.Log( "[Flurry] " + timedEvent );
	}

	#endregion
}
