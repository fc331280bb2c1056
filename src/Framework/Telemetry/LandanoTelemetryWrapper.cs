using System.Collections.Generic;

/// <summary>
/// The same telemetry facade as <see cref="BudgeTelemetryWrapper"/> under the other prefix the store and ad
/// code use; it forwards to it.
/// </summary>
public class LandanoTelemetryWrapper : SingletonComponent<LandanoTelemetryWrapper>
{
	#region Static interface

	public static void LogEvent( string eventName, Dictionary<string, string> parameters )
	{
		BudgeTelemetryWrapper.LogEvent( eventName, parameters );
	}

	public static void LogDebug( string eventName, Dictionary<string, string> parameters )
	{
		BudgeTelemetryWrapper.LogDebug( eventName, parameters );
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Logs a prepared event.
	/// </summary>
	public void LogEvent( TelemetryEvent telemetryEvent )
	{
		if ( telemetryEvent == null )
		{
			return;
		}

		if ( telemetryEvent.IsDebug )
		{
			BudgeTelemetryWrapper.LogDebug( telemetryEvent.Name, telemetryEvent.Parameters );
		}
		else
		{
			BudgeTelemetryWrapper.LogEvent( telemetryEvent.Name, telemetryEvent.Parameters );
		}
	}

	#endregion
}
