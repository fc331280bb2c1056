using UnityEngine;

public class SubMapSceneChangeState : SubMapState{
  #region constants
  private const string SCENE_KEY = "GO_TO_MAIN_MENU_PAYOFF";
  private const int NUMBER_OF_STARS_PER_LEVEL = 3;
  #endregion

  #region ICountdownState functions
  public override void OnBegin(){
    base.OnBegin();
    // The menu is entered for any pending reward, or when every star is collected and
    // AllStarsCollected is not yet saved. For example, 20 levels need 60 stars. That flag is not
    // written here.
    if((m_SubMapContext.MainMenuSupplyDropReward != null) || (m_SubMapContext.MainMenuMonumentReward != null) || 
      (!SaveManager.Instance.Load("AllStarsCollected", false) && 
      (AchievementManager.Instance.GetNumberOfStars() == AchievementManager.Instance.GetNumberOfLevels() * NUMBER_OF_STARS_PER_LEVEL))){
      TriggerSceneChange();
    } else {
      m_IsDone = true;
    }
  }
  #endregion

  #region protected functions
  /// <summary>
  /// Change to the menu scene
  /// </summary>
  protected void TriggerSceneChange(){
    // First build our settings for the indirect menu
    // Indirect menu will check the settings and switch to the relevant states needed
    System.Collections.Generic.Dictionary<string, object> settings = new System.Collections.Generic.Dictionary<string, object>();

    // Keys are added only when a value exists, so the menu opens only the screens it has data for.
    if(m_SubMapContext.MainMenuSupplyDropReward != null) {
      settings.Add("SUPPLY_REWARD_INFO", m_SubMapContext.MainMenuSupplyDropReward);
    }

    if(m_SubMapContext.MainMenuMonumentReward != null){
      settings.Add("MONUMENT_REWARD_INFO", m_SubMapContext.MainMenuMonumentReward);
    }

    if(m_SubMapContext.MonumentRevealAnchor != null) {
      settings.Add("TransitionOrigin", m_SubMapContext.MonumentRevealAnchor.position);
    }

    // Next, trigger the menu to view those screens
    FlowManager.Instance.TriggerAction(SCENE_KEY, settings, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
  }
  #endregion
}
