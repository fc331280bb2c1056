/*
 * Until enough levels are completed to reveal areas, shows the default character after a 0.5 s
 * delay and enables its button; the state finishes in the same call either way.
 */
using UnityEngine;

public class MainMenuFTUXState : MainMenuState {

    const float DELAY_ON_APPEAR = 0.5f;

    public override void OnBegin()
    {
        base.OnBegin();

        if (AchievementManager.Instance.GetNumLevelsCompleted() < m_MainMenuContext.LevelToRevealAreasAt)
        {
            m_MainMenuContext.MainMenu.ShowCharacter(m_MainMenuContext.DefaultCharacterToShow, DELAY_ON_APPEAR);
            m_MainMenuContext.MainMenu.EnableButton(m_MainMenuContext.DefaultCharacterToShow, true);            
        
        }
        IsDone = true;
    }

}
