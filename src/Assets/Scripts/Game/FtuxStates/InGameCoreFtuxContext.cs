/// <summary>
/// <see cref="InGameFtuxContext"/> for the core treat FTUX that is played in each new map.
/// </summary>
public class InGameCoreFtuxContext : InGameFtuxContext {
  /// <summary>
  /// Public so that PauseRequestCompletionState can read the same save key and hold the progression
  /// flow until this FTUX is done.
  /// </summary>
  public const string SAVE_KEY_CORE_FTUX_COMPLETED = "CoreFtuxIsCompleted";

  protected override string SaveKeyFTUXCompletion {
    get { return SAVE_KEY_CORE_FTUX_COMPLETED; }
  }

  protected override void SetInitialState() {
    // The core flow always starts by highlighting a request.
    SetCurrentState(eInGameFtuxStateId.HIGHTLIGHT_REQUEST_STATE);
  }

  public override void CompleteFtux() {
    base.CompleteFtux();
    Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.TREAT_FTUX_COMPLETED);
  }
}
