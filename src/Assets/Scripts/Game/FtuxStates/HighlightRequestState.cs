/*
 * Highlights the request bubble of the first pending request's customer, making that customer the
 * one in focus. Heart depletion is paused while the arrow and voiceover play, and OnEnd resumes
 * it.
 */
using System;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to show that a customer's request is in the customer's complete spot.
/// </summary>
public class HighlightRequestState : HighlightElementState {

  #region InGameFtuxState Overrides

  public override void OnEnd() {
    base.OnEnd();
    CustomerHeart.m_IsDepletionPausedForFTUX = false;
  }

  protected override void TryPlayingSequence() {
    // While no request exists, the base is not called, so the playing flag stays false and
    // UpdateState retries on the next update.
    Request availablerequest = FtuxContext.FindFirstRequestOfType(ignoreRequestType: true);
    if (availablerequest != null) {
      base.TryPlayingSequence();
      StartSequence(availablerequest);
    }
  }

  protected override void PlayVO() {
    GameEvents.Fire(GameEvent.OnInGameHighLight, this, new Action<VoiceoverResource>(OnVODone));
  }
  #endregion

  protected void StartSequence(Request availableRequest) {
    if (FtuxContext.SlotController != null && m_Hint != null) {
      CustomerSlot slot = FtuxContext.SlotController.GetSlotForRequest(availableRequest);
      if (slot != null) {
        FtuxContext.CustomerInFocus = slot;
        CustomerHeart.m_IsDepletionPausedForFTUX = true;
        StartHintSequence(slot.RequestBubbleWorldPosition);
      }
    }
  }
}
