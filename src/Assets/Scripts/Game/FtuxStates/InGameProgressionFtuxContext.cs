/// <summary>
/// <see cref="InGameFtuxContext"/> to teach the player about the threshold/progression meter,
/// hunger rights and hiring.
/// </summary>
public class InGameProgressionFtuxContext : InGameFtuxContext {
  public const string SAVE_KEY_PROGRESSION_FTUX_COMPLETED = "ProgressionFtuxCompleted";

  protected override string SaveKeyFTUXCompletion {
    get { return SAVE_KEY_PROGRESSION_FTUX_COMPLETED; }
  }

  protected override void SetInitialState() {
    SetCurrentState(eInGameFtuxStateId.WAIT_FOR_NEW_REQUEST_STATE);
  }

  /// <summary>
  /// Left empty so that this context does nothing before the first request, whatever the base would
  /// do.
  /// </summary>
  protected override void BlockInputsBeforeFirstRequest() {
  }

  public override void CompleteFtux() {
    base.CompleteFtux();
    Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.STAR_METER_FTUX_COMPLETED);
  }
}
