using UnityEngine;

public class MainMenuEndState : MainMenuState
{
    public override void OnBegin()
    {
        base.OnBegin();

        m_MainMenuContext.DisplayUI(true, false);
        // The shared done flag is set before OnContextComplete runs.
        MainMenuContext.m_ContextDone = true;

        m_MainMenuContext.MainMenu.ShowStarCount();
        m_MainMenuContext.MainMenu.OnContextComplete();
        IsDone = true;
    }

    public override string GetNextStateId()
    {
        //Returning null because we always want to progress to the main state
        return null;
    }
}
