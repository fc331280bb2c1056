/*
 * Plays store voiceovers based on the scroll selection. SetStartCharacter fires the store-opened
 * event for the starting character and assigns both timers' handlers, after which Update watches
 * for the selected item's character to change. A change stops the idle timer and starts a 1.5
 * second timer, whose end fires the event for the current character. Each finished voiceover
 * starts a 5 second idle timer that fires the event again. Both timers share OnIdleTimerDone and
 * stop ticking while the game is paused.
 */
using UnityEngine;
using System;
using TelraTia.Voiceovers.VoiceoverResources;

public class StoreScrollItemController : ScrollItemController
{
	private const float DIFFERENT_CHARACTER_TIME = 1.5f;
	private const float IDLE_VO_TIME = 5f;
	
	private StoreScrollDataItem SelectedStoreItem { get { return GetSelectedComponent() as StoreScrollDataItem; } }
	
	private eCharacterId m_CurrentCharacter;
	
	private bool m_CanUpdate = false;

	protected override void Update()
	{
		base.Update();
		
		if(PauseManager.Instance.IsPaused)
		{
			return;
		}
		
		// m_CanUpdate stays false until SetStartCharacter runs, so selection changes before then
		// are ignored.
		if(m_CanUpdate && SelectedStoreItem != null && SelectedStoreItem.CharacterId != m_CurrentCharacter)
		{
			m_IdleTimer.Stop();
			
			m_CurrentCharacter = SelectedStoreItem.CharacterId;
			m_DifferentCharacterTimer.Start(DIFFERENT_CHARACTER_TIME);
		}
	
		m_IdleTimer.Update();
		m_DifferentCharacterTimer.Update();
	}
	
	private Timer m_DifferentCharacterTimer = new Timer(0f);
	private Timer m_IdleTimer = new Timer(0f);
	
	public void SetStartCharacter(eCharacterId startCharacterId)
	{	
		m_CurrentCharacter = startCharacterId;		
		
		Action<VoiceoverResource> voCompleteHandler = new Action<VoiceoverResource>(OnVODone);
		GameEvents.Fire(GameEvent.OnStoreOpened, this, m_CurrentCharacter, voCompleteHandler);
		
		m_DifferentCharacterTimer.m_OnDone = OnIdleTimerDone;
		m_IdleTimer.m_OnDone = OnIdleTimerDone;
		
		m_CanUpdate = true;
	}

	public void PauseTimers(bool pause)
	{
		if(pause)
		{
			m_IdleTimer.Pause();
			m_DifferentCharacterTimer.Pause();
		}
		else
		{
			m_DifferentCharacterTimer.Resume();
			m_IdleTimer.Resume();
		}
	}
	
	private void OnIdleTimerDone()
	{ 
		Action<VoiceoverResource> voCompleteHandler = new Action<VoiceoverResource>(OnVODone);
		GameEvents.Fire(GameEvent.OnStoreOpened, this, m_CurrentCharacter, voCompleteHandler);
	}
	
	private void OnVODone(VoiceoverResource resource)
	{
		m_IdleTimer.Start(IDLE_VO_TIME);
	}
}
