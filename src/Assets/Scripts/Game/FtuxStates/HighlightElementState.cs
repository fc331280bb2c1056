/*
 * Base state that points an arrow hint at a world position while a voiceover plays, and finishes
 * only after both report done. UpdateState starts a sequence once the context holds its lock.
 * Subclasses either override TryPlayingSequence to find a target and call StartHintSequence, or
 * call StartHintSequence straight from OnBegin. Dispenser touches are disabled when a sequence
 * starts and re-enabled in OnEnd.
 */
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to highlight a part of the game UI/canvas.
/// </summary>
public class HighlightElementState : InGameFtuxState {
  [SerializeField]
  [Header("Hint Properties")]
  protected ArrowHint m_Hint;
  [SerializeField]
  protected Vector3 m_HintOffset = Vector3.zero;
  [SerializeField]
  protected Vector3 m_HintRotation = Vector3.zero;

  /// <summary>
  /// Keeps UpdateState from restarting a sequence. It stays false while a subclass's
  /// TryPlayingSequence declines to call the base, so the attempt repeats on each update.
  /// </summary>
  protected bool m_IsPlayingSequence;
  private bool m_IsHintDone;
  private bool m_IsVODone;


  #region InGameFtuxState Overrides

  public override void UpdateState() {
    base.UpdateState();
    if (!m_IsPlayingSequence && FtuxContext.HasLock())
      TryPlayingSequence();
  }

  public override void OnEnd() {
    base.OnEnd();
    SingletonComponent<HintManager>.Instance.EnableDispenserTouches();
  }
  #endregion

  protected virtual void TryPlayingSequence() {
    SingletonComponent<HintManager>.Instance.DisableDispenserTouches();
    m_IsHintDone = false;
    m_IsVODone = false;
    m_IsPlayingSequence = true;
  }

  /// <summary>
  /// If no sequence is running yet, this first resets the done flags through TryPlayingSequence. It
  /// then places the arrow at the target plus the offset and starts both the hint and the
  /// voiceover.
  /// </summary>
  protected void StartHintSequence(Vector3 position) {
    if (!m_IsPlayingSequence) TryPlayingSequence();
    if (m_Hint != null) {
      m_Hint.transform.position = position + m_HintOffset;
      m_Hint.transform.localEulerAngles = m_HintRotation;
    }
    PlayHint();
    PlayVO();
  }

  #region InGameFtuxState Abstracts
  /// <summary>
  /// Without an arrow, the hint counts as done at once, so the state then waits only for the
  /// voiceover.
  /// </summary>
  protected override void PlayHint() {
    if (m_Hint != null)
      m_Hint.StartHint(OnHintDone);
    else
      OnHintDone();
  }

  protected override void OnHintDone() {
    base.OnHintDone();
    m_IsHintDone = true;
    OnDone();
  }

  protected override void OnVODone(VoiceoverResource vo) {
    base.OnVODone(null);
    m_IsVODone = true;
    OnDone();
  }
  #endregion

  /// <summary>
  /// The state completes only when both callbacks have arrived, in either order. Whichever arrives
  /// first just records its flag.
  /// </summary>
  private void OnDone() {
    if (m_IsHintDone && m_IsVODone) {
      if (m_Hint != null) {
        m_Hint.StopHint();
      }
      m_IsStateDone = true;
    }
  }
}
