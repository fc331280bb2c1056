using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;
using TelraTia.Voiceovers;

// class for check for if the cost of a supply drop is met before breaking it open.
// also implement a dismiss button to leave the supply drop unopened
public class ChestRewardRequirementCheckState : SupplyDropRewardRequirementCheckState
{
    private const float SHAKE_TIME = 0.5f;
    protected const float VO_WAIT_TIME = 10.0f;
    private static readonly Vector3 SHAKE_VECTOR = new Vector3(0,0,10);

    [SerializeField]
    private UIPanel m_DismissButtonPanel;
    [SerializeField]
    private UIButton m_DismissButton;
    [SerializeField]
    private UIButton m_BreakOpenButton;

    private int m_CurrentStarCount;
    private bool m_IsDismissed;

    protected float m_Timer = 0;
    protected bool m_HasTappedOnce = false;

    /// <summary>
    /// Handlers are removed here too, because they stay attached if the state is destroyed
    /// mid-check.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        //make sure we disconnected from the button if the state is destroyed
        if(m_DismissButton != null)
        {
            m_DismissButton.ButtonFiredResponse -= OnDismissButtonFired;
        }

        if (m_BreakOpenButton != null)
        {
            m_BreakOpenButton.ButtonFiredResponse -= OnBreakOpenButtonFired;
        }
    }

    public override void OnBegin()
    {
        // Sampled before base.OnBegin, which calls IsRequirementMet immediately. Stars gained
        // while the state is active are not counted.
        m_CurrentStarCount = AchievementManager.Instance.GetNumberOfStars();
        m_IsDismissed = false;
        base.OnBegin();
    }

    public override void UpdateState()
    {
        base.UpdateState();
        if(!PauseManager.Instance.IsPaused)
        {
            // Counts time since the last voiceover restart and stops while paused. It is not reset
            // on entry.
            m_Timer += Time.deltaTime;
        }
        
    }

    public override void OnEnd()
    {
        base.OnEnd();
        if(m_DismissButtonPanel != null)
        {
            m_DismissButtonPanel.Hide(true, true);
        }

        if (m_BreakOpenButton != null)
        {
            // The dismiss handler is removed by OnDismissButtonFired when it fires, so only
            // break-open is removed here.
            m_BreakOpenButton.ButtonFiredResponse -= OnBreakOpenButtonFired;
        }
    }

    /// <summary>
    /// If the dismiss button was pressed, we go back to the OnNode state of the contxt (default behaviour) 
    /// to get back to the normal supply drop reveal. Otherwise, we go to open the supply drop
    /// </summary>
    public override string GetNextStateId()
    {
        if (m_IsDismissed)
        {
            return eSupplyDropRewardStateId.DISMISSED_STATE;
        }

        return base.GetNextStateId();
    }

    protected override bool IsRequirementMet()
    {
        ChestRewardInfo chestInfo = m_SupplyDropRewardContext.SupplyDropInfo as ChestRewardInfo;
        // Met when stars are at least the cost. With 12 stars and a cost of 12, it is met.
        if (m_CurrentStarCount >= chestInfo.StarCost)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Passed with the requirement event so the voiceover wait restarts when it is invoked. The
    /// resource argument is unused.
    /// </summary>
    protected void RestartTimer(VoiceoverResource vo)
    {
        m_Timer = 0;
    }

    protected override void OnRequirementMissing()
    {
        base.OnRequirementMissing();
        
        if (m_DismissButton != null)
        {
            // Buttons are wired only when the requirement is missing. A met requirement goes
            // straight to break open.
            m_DismissButton.ButtonFiredResponse += OnDismissButtonFired;
        }
        if (m_BreakOpenButton != null)
        {
            m_BreakOpenButton.ButtonFiredResponse += OnBreakOpenButtonFired;
        }
        
        if (m_DismissButtonPanel != null)
        {
            m_DismissButtonPanel.Show(true, true);
        }

    }

    //method called when the dismiss button is fired
    private void OnDismissButtonFired()
    {
        //disconnect callback to make sure it's only fired once
        m_DismissButton.ButtonFiredResponse -= this.OnDismissButtonFired;
        
        m_IsDismissed = true;
        // Both are set so GetNextStateId returns DISMISSED_STATE as the state ends.
        m_IsDone = true;

        if (m_SupplyDropRewardContext.SubMapManager != null)
        {
            m_SupplyDropRewardContext.SubMapManager.HandleTouches = true;
        }
    }


    protected void OnBreakOpenButtonFired()
    {
        if (!IsRequirementMet())
        {
            // The voiceover event fires on the first tap ever, then only after 10 s on the timer.
            // m_HasTappedOnce is never cleared.
            if (m_Timer >= VO_WAIT_TIME || !m_HasTappedOnce)
            {
                GameEvents.Fire(GameEvent.OnSubMapChestRequirementNotMet, this, new System.Action<VoiceoverResource>(RestartTimer));
                m_HasTappedOnce = true;
            }

           
            // The shake plays on every tap that fails, even when no voiceover fires.
            iTween.ShakeRotation(m_SupplyDropRewardContext.RewardContainerAnimator.gameObject, SHAKE_VECTOR, SHAKE_TIME);
        }
    }
}
