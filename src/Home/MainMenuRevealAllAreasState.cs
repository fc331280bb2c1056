/*
 * A main menu state that reveals all other characters once, the first time the completed level
 * count reaches the context's threshold. A saved flag keeps the reveal from repeating, and in
 * every other case the state finishes immediately.
 */
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

public class MainMenuRevealAllAreasState : MainMenuState
{
	private const float DELAY_ON_APPEAR = 0.5f;
	
	protected int m_LevelToRevealAt = 0;
	
	public override void OnBegin()
	{
		base.OnBegin();
		
		if(AchievementManager.Instance.GetNumLevelsCompleted() >= m_MainMenuContext.LevelToRevealAreasAt 
			&& !SaveManager.Instance.Load<bool>("WorldMapHasBeenRevealed", false))
		{
			this.m_MainMenuContext.MainMenu.SkipMarketing = true;
			// The flag is saved before the reveal starts, so the reveal is not replayed even if it
			// never calls back.
			SaveManager.Instance.Save("WorldMapHasBeenRevealed", true);
			this.m_MainMenuContext.MainMenu.RevealAllOtherCharacters(m_MainMenuContext.DefaultCharacterToShow, DELAY_ON_APPEAR, DoneCharacterReveals);
			GameEvents.Fire(GameEvent.OnMainMenuNewAreasAvailable, this);
			// The VO timer is stopped for the duration of the reveal. The state finishes only when
			// DoneCharacterReveals is called back.
			m_MainMenuContext.MainMenu.StopVOTimer();
		}
		else
		{
			this.IsDone = true;
		}
	}
	
	protected void DoneCharacterReveals()
	{
		IsDone = true;
	}
}
