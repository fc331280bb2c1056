/// <summary>
/// Counts treats slotted during one visit and sends the total as a single telemetry event when the
/// lab closes.
/// </summary>
public class CreativityLabTelemetryHelper
{
  private int m_CurrentTreatCount = 0;

  public int CurrentTreatCount
  {
    get
    {
      return m_CurrentTreatCount;
    }

    set
    {
      m_CurrentTreatCount = value;
    }
  }

  /// <summary>
	/// Handle the end of a play session.  This is called
	/// when the player leaves the scene.
	/// </summary>
	public void OnLabClosed()
  {
    string[] telemetryValues = { m_CurrentTreatCount.ToString() };
    Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.CREATIVITY_LAB_CREATIONS, telemetryValues);
  }
}
