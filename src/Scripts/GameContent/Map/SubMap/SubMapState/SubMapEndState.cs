using UnityEngine;

/// <summary>
/// State that gets called when the context is completed.
/// </summary>
public class SubMapEndState : SubMapState
{
    const float INTRO_UI_FADE_DELAY = 1f; //How long to hold off fading in the UI to make it look nicer.

    public override void OnBegin()
    {
        base.OnBegin();
        m_SubMapContext.SubMap.UIManager.EnableStarCounterButton(true);

        if(!m_SubMapContext.InIntro)
        {
            m_SubMapContext.DisplayUI(true, false, 0);
            // Outside the intro, the UI appears at once and the camera zooms.
            StartCoroutine(SubMapZoomController.ZoomCamera(384f, null));
        }
        else
        {
            // In the intro, the UI fade waits for the scroll to finish plus INTRO_UI_FADE_DELAY.
            m_SubMapContext.SubMap.IntroScrollDone(
            delegate()
            {
                m_SubMapContext.DisplayUI(true, false, INTRO_UI_FADE_DELAY);
            });
        }

        if(m_SubMapContext.LetterBox != null)
        {
            m_SubMapContext.LetterBox.PanelAnimationDone = OnLetterBoxDoneAnimating; //We want for the letter box to retract before we let the player interact with the map.
            m_SubMapContext.LetterBox.Hide();
        }
        else
        {
            // With no letter box there is nothing to wait for, so the context completes at once.
            OnLetterBoxDoneAnimating(true);
        }

        AchievementManager.Instance.OnSubMapUpdated();
    }

    public override void OnEnd()
    {
        //Do nothing for now.
    }

    public override string GetNextStateId()
    {
        // Null ends the sub map state machine.
        return null; //No more state, we are done.
    }

    private void OnLetterBoxDoneAnimating(bool isHidden)
    {
        m_SubMapContext.SubMap.OnContextComplete();        
    }
}
