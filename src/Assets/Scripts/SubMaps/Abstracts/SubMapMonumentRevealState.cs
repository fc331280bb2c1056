using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the monument that is revealed, if any, when we show the screensure.
/// This should come after revealing the ground most likely, but if it's important for the ground to be revealed, that should
/// be handled by another state before this one.
/// Additionally, in most cases, the zoom and the letterboxing should be ok to persist through the entire time we have this state
/// such that future or past states don't need to re-zoom or letterbox
/// </summary>
public class SubMapMonumentRevealState : SubMapState {
  #region constants
  private const float CAMERA_SHAKE_AMPLITUDE = 15f;
  private const float CAMERA_SHAKE_RECOVERY = .4f;
  #endregion

  #region members
  protected MonumentRewardInfo m_CurrentMonumentInfo;
  [SerializeField, Header("Monuments")]
  protected List<MonumentProgressionProp> m_Monuments = new List<MonumentProgressionProp>();
  #endregion

  #region ICountdownState functions
  public override void Initialize(){
    base.Initialize();
    foreach(MonumentProgressionProp monument in m_Monuments){
      SetUpMonument(monument);
    }
  }

  /// <summary>
  /// If no reveal starts, the state ends at once; otherwise OnMonumentRevealDone ends it.
  /// </summary>
  public override void OnBegin(){
    base.OnBegin();
    if(!TriggerMonumentReveal()){
      m_IsDone = true;
    }
  }
  #endregion

  #region protected functions

  /// <summary>
  /// Determine if we should trigger a monument to show
  /// </summary>
  protected virtual bool TriggerMonumentReveal(){
    // Only completed normal levels can raise a monument.
    MapNode.LevelInfo info = SaveManager.Instance.GetLastPlayedLevel(m_SubMapContext.SubMap.Character);

    if(info.Type != MapNode.eLevelType.NORMAL) {
      return false;
    }

    if(info.Type == MapNode.eLevelType.NORMAL){
      bool levelHasCompleted = AchievementManager.Instance.IsLevelComplete(m_SubMapContext.SubMap.Character, info.Index);

      if(levelHasCompleted){
        // Do normal monument reveal if it hasn't happened before
        List<RewardInfo> rewards =
          AchievementManager.Instance.GetRewardInfoForCharacterLevel(m_SubMapContext.SubMap.Character, info.Index);
        foreach(RewardInfo reward in rewards){
          if(reward is MonumentRewardInfo){
            m_CurrentMonumentInfo = reward as MonumentRewardInfo;

            if(!m_CurrentMonumentInfo.HasBeenRevealed) {
              // The reward is marked revealed before the sequence plays, so it cannot trigger
              // again.
              m_CurrentMonumentInfo.HasBeenRevealed = true;
              StartCoroutine(SubMapZoomController.ZoomCamera(415f, MonumentSequence));
              return true;
            } else {
              // If we've already revealed this monument, make sure it's visible
              int index = AchievementManager.Instance.GetMonumentRewardIndex(m_SubMapContext.SubMap.Character, m_CurrentMonumentInfo);
              MonumentProgressionProp monument = m_Monuments.Find((MonumentProgressionProp m) => m.Monumentindex == index);
              if(monument != null) {
                monument.Reveal(0f); // Immediately Show the monument
                m_SubMapContext.MonumentRevealAnchor = monument.transform; // Used for a transition later
              }
            }
          }
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Trigger the monument reveal, letterboxing, whatever
  /// </summary>
  protected virtual void MonumentSequence(){
    m_SubMapContext.DisplayUI(false, false, 0f);
    if(m_SubMapContext.LetterBox != null) {
      // With a letterbox, the reveal waits until the letterbox has finished showing; without one,
      // the monument is revealed at once.
      m_SubMapContext.LetterBox.PanelAnimationDone = OnLetterBoxAnimation;
      m_SubMapContext.LetterBox.Show();
    } else {
      RevealMonument();
    }
  }

  /// <summary>
  /// Letterbox settled
  /// </summary>
  protected virtual void OnLetterBoxAnimation(bool isHidden){
    // Hide callbacks are ignored, so only the letterbox showing triggers the reveal.
    if(!isHidden){
      RevealMonument();
    }
  }

  /// <summary>
  /// Trigger the monument to appear on screen
  /// </summary>
  protected virtual void RevealMonument(){
    // The shake starts even when no prop matches the index; the sequence then completes straight
    // away.
    StartCameraShake();
    int index = AchievementManager.Instance.GetMonumentRewardIndex(m_SubMapContext.SubMap.Character, m_CurrentMonumentInfo);
    MonumentProgressionProp monument = m_Monuments.Find( (MonumentProgressionProp m) => m.Monumentindex == index);
    if(monument != null){
      monument.Reveal(0f, false, null, OnMonumentRevealDone);
    } else {
      OnMonumentRevealDone();
    }
  }

  /// <summary>
  /// Called when the monument has shown, refresh UI and allow scene to change if needed
  /// </summary>
  protected virtual void OnMonumentRevealDone() {
    // SubMapSceneChangeState reads this to decide whether to move to the menu.
    m_SubMapContext.MainMenuMonumentReward = m_CurrentMonumentInfo;
    m_IsDone = true;
    // The message is character and trigger number joined by an underscore, for example "X_4" for
    // character X and trigger 4.
    string msg = string.Format("{0}_{1}", m_SubMapContext.SubMap.Character,
      m_CurrentMonumentInfo.Trigger.TriggerNumber);
    // The first-monument event is sent when the unlocked count still reads zero at this point.
    if(AchievementManager.Instance.GetNumberOfMonumentsUnlocked(m_SubMapContext.SubMap.Character) == 0) {
      Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.FIRST_MONUMENT_APPEARS, msg);
    }
    Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.MONUMENT_RAISED, msg);
  }

  private void StartCameraShake() {
    // A shake component is added only when the camera has none, and is reused after that.
    CameraShake shake = CameraManager.Instance.MainCamera.GetComponentInChildren<CameraShake>();
    if(shake == null){
      shake = CameraManager.Instance.MainCamera.gameObject.AddComponent<CameraShake>();
    }
    shake.StartShake(CAMERA_SHAKE_AMPLITUDE, CAMERA_SHAKE_RECOVERY, false, false, true);
  }

  private void SetUpMonument(MonumentProgressionProp monument){
    MonumentRewardInfo info = 
      AchievementManager.Instance.GetMonumentByIndex(m_SubMapContext.SubMap.Character, monument.Monumentindex);

    // The level index checked is the trigger number minus one, so trigger 4 checks level index 3.
    bool completedLevel = AchievementManager.Instance.IsLevelComplete(m_SubMapContext.SubMap.Character, info.Trigger.TriggerNumber-1);
    bool revealMonumentVisible = 
      m_SubMapContext.SubMap.Progression.ShouldLevelBeUpdated(m_SubMapContext.SubMap.Character, info.Trigger.TriggerNumber-1);

    // && binds tighter than ||. The monument shows when its level is complete and no reveal is
    // pending, or whenever its achievement is complete. Otherwise it stays hidden so
    // TriggerMonumentReveal can raise it.
    if (completedLevel && !revealMonumentVisible || info.Achievement.IsCompleted) {
      monument.Reveal(0f);
    } else {
      monument.Hide();
    }
  }
  #endregion
}
