/*
 * Runs the submap reveal after a level is played. OnBegin calls RevealGround, which reads the last
 * played level: non-normal levels finish at once, a level matching the terrain's reveal count
 * zooms in and starts ground desaturation, and anything else goes straight to RevealNextLevel.
 * When ground desaturation runs, UpdateState waits for the terrain cutoff to reach the node before
 * calling RevealNextLevel, which fires the voiceover event and, for new content, zooms, updates
 * progression and scrolls. OnRevealDone can start a second, post-garage pass. The state ends only
 * when both m_PathRevealDone and m_VoDone are true.
 */
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

/// <summary>
/// Handles showing off the ground for the most recently completed level
/// This should be the first state of the submap animations, as all future states depend on the ground showing
/// </summary>
public class SubMapLevelRevealState : SubMapState {
  #region constants
  private const float SCROLL_TIME = 1.5f; // seconds
  private const float MIN_SCROLL_DISTANCE = 160f;
  #endregion

  #region members
  private bool m_IsRevealingNew = false;
  [SerializeField] private SubMapCharacterTerrainDesaturation m_SubMapTerrian = null;
  private bool m_TerrianTriggerPassed = false;
  private bool m_PathRevealDone = false;
  private bool m_IsRevealingPostGarage = false;
  private bool m_VoDone = false;
  private Vector3 m_ScrollBackPosition;
  private MapNode m_LastPlayedNode;
  private static readonly Vector3 GARAGE_NODE_SCROLLBACK_OFFSET = new Vector3(50f,0f,0f);
  #endregion

  /// <summary>
  /// Used only if the terrain path finds no node; with the default fade of 50 the trigger then
  /// fires once the cutoff's x reaches -1793.
  /// </summary>
  private float m_NodeStartPosition = -1843f;
  private float m_TerrianFade = 50f;

  #region ICountdownState functions
  public override void OnBegin(){
    base.OnBegin();
    RevealGround();
  }

  public override void UpdateState(){
    base.UpdateState();
    // Since m_NodeStartPosition is node x minus the fade, this fires when the cutoff's x reaches
    // the node's x: node at 300 with fade 40 gives start 260, and a cutoff at 300 gives 300 - 40 =
    // 260.
    if(((m_SubMapTerrian.CutOffTransform.position.x - m_TerrianFade) >= m_NodeStartPosition) && !m_TerrianTriggerPassed){
      m_TerrianTriggerPassed = true;
      RevealNextLevel();
    }
    if(m_PathRevealDone && m_VoDone) {
      m_IsDone = true;
    }
  }
  #endregion

  #region private functions
  /// <summary>
  /// Fire the reveal voiceover and the progression for the next level
  /// </summary>
  private void RevealNextLevel(){
    // Setting the flag here also covers direct calls, so UpdateState never triggers a second
    // reveal.
    m_TerrianTriggerPassed = true;
    // Skipped once a voiceover callback has already set m_VoDone.
    if(!m_VoDone) {
      GameEvents.Fire(GameEvent.OnSubMapRevealSequence, this, new object[] { m_SubMapContext.SubMap.Character, new System.Action<VoiceoverResource>(OnVODone), m_IsRevealingNew });
    }
    if(m_IsRevealingNew){
      System.Action cb = () =>{
        m_SubMapContext.SubMap.HandleTouches = false;
          // fire progression
          m_SubMapContext.SubMap.UpdateProgression(SubMapProgression.eProgressionState.REVEAL_NEW, OnRevealDone);
        };
      // UpdateProgression, and with it OnRevealDone, runs only after the zoom coroutine invokes
      // this callback.
      StartCoroutine(SubMapZoomController.ZoomCamera(415f, cb));

      if(IsRevealingGarage()) {
        SaveManager.Instance.SetPreGarageContentComplete(m_SubMapContext.SubMap.Character, true);
        m_SubMapContext.DisplayUI(false, false, 0f);
        m_SubMapContext.LetterBox.Show();
        // Stores a point 50 units to the right of the garage node; OnVODone scrolls back there
        // after the post-garage voiceover.
        m_ScrollBackPosition = m_SubMapContext.SubMap.Progression.ActiveGarageNode.transform.position + GARAGE_NODE_SCROLLBACK_OFFSET;
        m_SubMapContext.SubMap.Scroller.ScrollTo(m_SubMapContext.SubMap.Progression.ActiveGarageNode.transform.position + SubMapManager.GARAGE_SCROLL_OFFSET, SCROLL_TIME, iTween.EaseType.easeInOutQuad, null, null);
      } else {
        // A post-garage pass keeps the scroll-back position already saved. The camera moves only
        // when the target is more than 160 units away horizontally: from x 0, a reveal at 150
        // stays put and one at 200 scrolls.
        if(!m_IsRevealingPostGarage && (m_LastPlayedNode != null)) {
          m_ScrollBackPosition = m_SubMapContext.SubMap.Scroller.CurrentPosition;
          Vector3 newScrollPos = m_SubMapContext.SubMap.NodeManager.GetRevealPosition(m_LastPlayedNode);
          if(Mathf.Abs(newScrollPos.x - m_ScrollBackPosition.x ) > MIN_SCROLL_DISTANCE) {
            m_SubMapContext.SubMap.Scroller.ScrollTo(newScrollPos, SCROLL_TIME, iTween.EaseType.easeInOutQuad, null, null);
          }
        }
      }
    } else {
      // With nothing new to reveal, the path is completed synchronously.
      OnRevealDone();
    }
  }

  /// <summary>
  /// Reveal the desaturated level ground node
  /// </summary>
  private void RevealGround(){
    // Clears the per-run flags so the state starts fresh each time it begins.
    m_TerrianTriggerPassed = false;
    m_PathRevealDone = false;
    m_VoDone = false;
    MapNode.LevelInfo info = SaveManager.Instance.GetLastPlayedLevel(m_SubMapContext.SubMap.Character);
    m_LastPlayedNode = m_SubMapContext.SubMap.NodeManager.GetLevelNodeByIndex(info.Type, info.Index);

    // Non-normal levels skip the ground and the voiceover. Both flags are set so UpdateState
    // neither triggers nor waits, but OnRevealDone can still start the post-garage reveal.
    if(info.Type != MapNode.eLevelType.NORMAL) {
      m_VoDone = true;
      m_TerrianTriggerPassed = true;
      OnRevealDone();
      return;
    }

    m_IsRevealingNew = m_SubMapContext.SubMap.Progression.ShouldLevelBeUpdated(m_SubMapContext.SubMap.Character, info.Index);

    // Ground desaturation is used only when the completed-level count equals the terrain's reveal
    // level; RevealNextLevel is then deferred to UpdateState.
    if(m_IsRevealingNew && (AchievementManager.Instance.GetNumLevelsCompleted(m_SubMapContext.SubMap.Character) == m_SubMapTerrian.GetLevelReveal())) {
      m_TerrianFade = m_SubMapTerrian.Fade;
      MapNode node =
        m_SubMapContext.SubMap.NodeManager.GetLevelNodeByIndex(info.Type, info.Index);
      if(node != null) {
        m_NodeStartPosition = node.gameObject.transform.position.x - m_TerrianFade;
      }
      System.Action cb = () => {
        m_SubMapContext.SubMap.HandleTouches = false;
        m_SubMapContext.SubMap.UpdateGroundDesaturation(SubMapProgression.eProgressionState.REVEAL_NEW);
      };
      StartCoroutine(SubMapZoomController.ZoomCamera(415f, cb));
    } else {
      RevealNextLevel();
    }
  }

  private void OnRevealDone() {
    // The saved FREE_CONTENT_COMPLETE flag makes this telemetry event fire only once.
    if(!SaveManager.Instance.Load("FREE_CONTENT_COMPLETE", false) && m_SubMapContext.SubMap.Progression.IsAllFreeContentComplete()) {
      Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.FREE_ACTIVITIES_COMPLETED);
      SaveManager.Instance.Save("FREE_CONTENT_COMPLETE", true);
    }

    m_SubMapContext.SubMap.Progression.UpdatePreviousLevelStates();
   
    // The garage node is saved as the last played level so RevealNextLevel and IsRevealingGarage
    // work from it. m_IsRevealingPostGarage makes OnVODone scroll back before it marks the
    // voiceover done.
    if(m_SubMapContext.SubMap.Progression.ShouldRevealPostGarageNode()){
      m_IsRevealingPostGarage = true;
      MapNode.LevelInfo info = new MapNode.LevelInfo(
        m_SubMapContext.SubMap.Progression.ActiveGarageNode.LevelType,
        m_SubMapContext.SubMap.Progression.ActiveGarageNode.LevelIndex);
      SaveManager.Instance.SetLastPlayedLevel(m_SubMapContext.SubMap.Character, info);
      RevealNextLevel();
      // Reset after RevealNextLevel so that completion waits for the garage voiceover fired next.
      m_VoDone = false;
      GameEvents.Fire(GameEvent.OnSubMapGarageRevealed, this, new object[]{new System.Action<VoiceoverResource>(OnVODone)});
    } else {
      // The path is marked done only when no post-garage node follows.
      m_PathRevealDone = true;
    }
  }

  /// <summary>
  /// In the post-garage case m_VoDone waits for the scroll back to finish, while the post-garage
  /// flag is cleared at once.
  /// </summary>
  private void OnVODone(VoiceoverResource vo) {
    if(m_IsRevealingPostGarage) {
      m_SubMapContext.SubMap.Scroller.ScrollTo(m_ScrollBackPosition, SCROLL_TIME, iTween.EaseType.easeInOutQuad, ()=> {
        m_VoDone = true;
      }, gameObject);
    } else {
      m_VoDone = true;
    }
    m_IsRevealingPostGarage = false;
  }
  
  /// <summary>
  /// True when any node connected to the last played level is a garage icon that is still locked.
  /// </summary>
  private bool IsRevealingGarage(){
    MapNode.LevelInfo info = SaveManager.Instance.GetLastPlayedLevel(m_SubMapContext.SubMap.Character);
    System.Collections.Generic.List<MapNode> connectedLevels = 
      m_SubMapContext.SubMap.NodeManager.GetConnectedLevelNodes(info.Type, info.Index);
    
    foreach(MapNode node in connectedLevels){
      if(node.LevelIcon is GarageLevelIcon && node.LevelIcon.LevelState == LevelIcon.eLevelState.LOCKED){
        return true;
      }
    }
    return false;
  }
  #endregion
}
