/// <summary>
/// The screen (view) the user is in, for telemetry: events are named after it and its time is measured.
/// </summary>
public class TelemetryContext
{
	public TelemetryContext( string contextName, bool trackTelemetry )
	{
		ContextName = contextName ?? string.Empty;
		TrackTelemetry = trackTelemetry;
	}

	/// <summary>The context name.</summary>
	public string ContextName { get; private set; }

	/// <summary>Whether the context's time and events are tracked.</summary>
	public bool TrackTelemetry { get; private set; }

	public override string ToString()
	{
		return ContextName;
	}
}
