/*
 * A main menu state that, when the last view was the native movie player, fires the menu-opened
 * voiceover event and zooms the camera to its initial view over 1.5 seconds, finishing when the
 * zoom completes. Coming from any other view, it just starts the VO hint timer and finishes. After
 * the opening voiceover, the area-selected event fires only if the world map hasn't been revealed
 * and the flow manager isn't busy, and its completion starts the hint timer. Once the map has been
 * revealed, the hint timer starts straight away.
 */
using UnityEngine;
using System;
using TelraTia.Voiceovers.VoiceoverResources;

public class MainMenuZoomInState : MainMenuState
{
	private const float ZOOM_DURATION = 1.5f;
	
	public override void OnBegin()
	{
		base.OnBegin();
		
		if(FlowManager.Instance.LastActiveViewKey == "NATIVE_MOVIE_PLAYER")
		{
			Action<VoiceoverResource> voCompleteHandler = new Action<VoiceoverResource>(PlayAreaVO);
			GameEvents.Fire(GameEvent.OnMainMenuOpened, this, voCompleteHandler);
			this.m_MainMenuContext.MainMenu.ZoomCamera(this.m_MainMenuContext.MainMenu.InitialCameraZoom, this.m_MainMenuContext.MainMenu.InitialCameraPosition, ZOOM_DURATION, OnDone);
		}
		else
		{
			m_MainMenuContext.MainMenu.StartVOTimer();
			IsDone = true;
		}
	}
	
	private void OnDone()
	{
		IsDone = true;
	}
	
	private void PlayAreaVO(VoiceoverResource vo)
	{
		Action<VoiceoverResource> voCompleteHandler = new Action<VoiceoverResource>(StartVOHintTimer);
		
		if(!SaveManager.Instance.Load<bool>("WorldMapHasBeenRevealed", false))
		{
			if(!FlowManager.Instance.IsBusy)
			{
				GameEvents.Fire(GameEvent.OnMainMenuAreaSelected, this, voCompleteHandler);
			}
		}
		else
		{
			StartVOHintTimer(null);
		}
	}
	
	private void StartVOHintTimer(VoiceoverResource vo)
	{
		m_MainMenuContext.MainMenu.StartVOTimer();
	}
}
