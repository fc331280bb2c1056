/*
 * Points the arrow at the star meter as soon as the state begins and fires the shared highlight
 * voiceover event. If no meter transform is assigned, the arrow goes to the world origin.
 */
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to explain the star meter.
/// </summary>
public class HighlightStarMeterState : HighlightElementState {
  [SerializeField]
  private Transform m_StarMeterTransform;


  #region InGameFtuxState Overrides

  public override void OnBegin() {
    base.OnBegin();
    StartHintSequence(m_StarMeterTransform == null ? Vector3.zero : m_StarMeterTransform.position);
  }

  protected override void PlayVO() {
    GameEvents.Fire(GameEvent.OnInGameHighLight, this, new System.Action<VoiceoverResource>(OnVODone));
  }
  #endregion
}
