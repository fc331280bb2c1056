/// <summary>
/// <see cref="InGameFtuxState"/> to pause customer's request so he doesn't depleted.
/// Used in the progression flow.
/// </summary>
public class PauseRequestCompletionState : WaitForNewRequestState {
  private bool m_PlayOnNextCustomer;

  #region InGameFtuxState Overrides

  public override void UpdateState() {
    // Until the core FTUX is saved as complete, nothing runs, not even base.UpdateState. The flag
    // set below takes effect from the next update on.
    if (m_PlayOnNextCustomer) {
      base.UpdateState();
      if (FtuxContext.CustomerInFocus != null && FtuxContext.CustomerInFocus.RequestAwaitingCompletion)
        m_IsStateDone = true;
    }

    if (SaveManager.Instance.Load(InGameCoreFtuxContext.SAVE_KEY_CORE_FTUX_COMPLETED, false))
      m_PlayOnNextCustomer = true;
  }
  #endregion

  protected override void OnAvailableRequestFound() {
    // This replaces the base, so m_RequestFound and m_IsStateDone are never set here.
    // base.UpdateState can call this again on later updates, and the state ends only when the
    // request awaits completion.
    FtuxContext.CustomerInFocus.PauseRequestCompletion();
  }
}
