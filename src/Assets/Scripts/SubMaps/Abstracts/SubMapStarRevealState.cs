/*
 * Reveals stars gained on the last played normal level. The coroutine waits 0.75 seconds, then
 * starts the progression star update with OnRevealDone as its callback; unchanged or non-normal
 * levels call OnRevealDone directly. OnRevealDone stores the current star counts as the previous
 * ones and plays the total-count animation when the displayed total differs, finishing the state
 * either then or right away.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Handle revealing new stars, if needed
/// </summary>
public class SubMapStarRevealState : SubMapState{
  #region constants
  private const float REVEAL_DELAY = .75f;
  #endregion

  #region ICountdownState functions
  public override void OnBegin(){
    base.OnBegin();
    StartCoroutine(RevealNewStars());
  }
  #endregion

  #region protected functions
  private IEnumerator RevealNewStars(){
    MapNode.LevelInfo lastPlayedInfo = SaveManager.Instance.GetLastPlayedLevel(m_SubMapContext.SubMap.Character);

    if(lastPlayedInfo.Type == MapNode.eLevelType.NORMAL) {
      int lastPlayedIndex = lastPlayedInfo.Index;
      int prevStar = AchievementManager.Instance.GetPreviousNumberOfStars(m_SubMapContext.SubMap.Character, lastPlayedIndex);
      int currStar = AchievementManager.Instance.GetNumberOfStars(m_SubMapContext.SubMap.Character, lastPlayedIndex);
      // Only a change in this level's star count plays the reveal.
      if(prevStar != currStar) {
        if(!SaveManager.Instance.IsFirstLoopComplete) {
          SaveManager.Instance.IsFirstLoopComplete = true;
        }
        yield return new WaitForSeconds(REVEAL_DELAY);
        m_SubMapContext.SubMap.Progression.UpdateStars(lastPlayedIndex, OnRevealDone);

        // Three stars per level, so 10 levels need 30. The check runs right after UpdateStars
        // starts, not when its animation ends.
        int totalStars = AchievementManager.Instance.GetNumberOfLevels(m_SubMapContext.SubMap.Character)*3;
        if(totalStars == AchievementManager.Instance.GetNumberOfStars(m_SubMapContext.SubMap.Character)) {
          Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.MAP_COMPLETED_ALL_STARS, (string)m_SubMapContext.SubMap.Character);
        }
      } else {
        OnRevealDone();
      }
    } else {
      OnRevealDone();
    }
  }

  private void OnRevealDone() {
    // Records the current counts as previous, so a later run of this state sees no change for this
    // level.
    AchievementManager.Instance.UpdatePreviousNumberOfStars(m_SubMapContext.SubMap.Character);
    bool isSame = (AchievementManager.Instance.GetNumberOfStars() ==
      SaveManager.Instance.Load<int>("DisplayedStarCount", 0));
    // Compares the overall total with the saved DisplayedStarCount; when they differ, the state
    // finishes only after the UI count animation's callback.
    if(!isSame) {
      m_SubMapContext.SubMap.UIManager.StarCountReveal(() => m_IsDone = true);
    } else {
      m_IsDone = true;
    }
  }
  #endregion
}
