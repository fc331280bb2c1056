/*
 * A main menu state that completes once the context reports the transition finished, checking when
 * it begins and again on every update.
 */
using UnityEngine;

public class MainMenuWaitForTransitionState : MainMenuState
{	
	public override void OnBegin()
	{
		base.OnBegin();
		
		if(m_MainMenuContext.TransistionFinished)
		{
			IsDone = true;
		}
	}
	
	public override void UpdateState()
	{
		if(m_MainMenuContext.TransistionFinished)
		{
			IsDone = true;
		}
	}
}
