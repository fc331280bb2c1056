using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to show that the player has a limited
/// number of turns before depleting the customer's heart.
/// </summary>
public class HighlightHeartsState : HighlightElementState {

  #region InGameFtuxState Overrides

  public override void OnBegin() {
    base.OnBegin();
    if (FtuxContext.CustomerInFocus != null) {
      // This is a static flag, so depletion is paused for every heart until OnEnd clears it.
      CustomerHeart.m_IsDepletionPausedForFTUX = true;
      StartHintSequence(FtuxContext.CustomerInFocus.HeartsWorldPosition);
    }
    else {
      // Without a focused customer there is nothing to point at, so the state ends at once instead
      // of stalling.
      UnityEngine.Debug.LogError("InGameFtuxContext's CustomerInFocus is null!");
      m_IsStateDone = true;
    }
  }

  public override void OnEnd() {
    base.OnEnd();
    if (FtuxContext.CustomerInFocus != null) {
      // This resumes the completion paused in the progression flow. Focus is then cleared so the
      // next state picks a fresh customer.
      FtuxContext.CustomerInFocus.ResumeRequestCompletion();
      FtuxContext.CustomerInFocus = null;
    }
    CustomerHeart.m_IsDepletionPausedForFTUX = false;
  }

  protected override void PlayVO() {
    GameEvents.Fire(GameEvent.OnInGameHighLight, this, new System.Action<VoiceoverResource>(OnVODone));
  }
  #endregion
}
