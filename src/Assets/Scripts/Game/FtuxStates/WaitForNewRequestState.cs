using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;
/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to wait for a new request to start the next FTUX.
/// </summary>
public class WaitForNewRequestState : InGameFtuxState {
  [SerializeField]
  [Header("Request properties")]
  private bool m_IgnoreRequestType;

  private bool m_RequestFound;


  #region InGameFtuxState Overrides

  public override void OnBegin() {
    base.OnBegin();
    // Auto reminder hints are on only while this state runs.
    FtuxContext.EnableReminderAutoHints(true);
  }

  public override void UpdateState() {
    base.UpdateState();
    if (FtuxContext.CustomerInFocus == null) {
      FindNextAvailableRequest();
    }
    else if (!m_RequestFound) {
      // This branch handles a customer already in focus from an earlier state. It checks the treat
      // type unless that check is turned off.
      if (m_IgnoreRequestType || FtuxContext.CustomerInFocus.Request.TreatType == FtuxContext.TreatType)
        OnAvailableRequestFound();
    }
  }

  public override void OnEnd() {
    base.OnEnd();
    FtuxContext.EnableReminderAutoHints(false);
  }
  #endregion

  #region InGameFtuxState Abstracts
  protected override void PlayHint() {
    // we don't play any hint in this state
  }

  protected override void OnVODone(VoiceoverResource vo) {
    base.OnVODone(vo);
    // A finished VO also ends this state, in addition to a found request.
    m_IsStateDone = true;
  }
  #endregion

  /// <summary>
  /// Locates the next available request and puts its customer in focus.
  /// </summary>
  protected void FindNextAvailableRequest() {
    Request request = FtuxContext.FindFirstRequestOfType(m_IgnoreRequestType);

    if (request != null) {
      CustomerSlot slot = FtuxContext.SlotController.GetSlotForRequest(request);

      // A request with no customer slot is skipped and picked up again on a later update.
      if (slot != null) {
        FtuxContext.CustomerInFocus = slot;
        OnAvailableRequestFound();
      }
    }
  }

  protected virtual void OnAvailableRequestFound() {
    m_RequestFound = true;
    m_IsStateDone = true;
  }
}
