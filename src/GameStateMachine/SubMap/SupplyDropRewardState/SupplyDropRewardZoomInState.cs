using UnityEngine;

//intermediate state for the first zoom in the supply reward after clicking on node
public class SupplyDropRewardZoomInState : SupplyDropRewardCrossfadeState
{
    public override void OnBegin()
    {
        base.OnBegin();

        //stop timer when the supply drop is on
        SubMapManager.m_StopTimer = true;
        //voiceover audio manager timers will probably have bigger priority anyway
        m_SupplyDropRewardContext.SubMapManager.StopVOTimer();

        m_SupplyDropRewardContext.FadeHomeButton(true);
        m_SupplyDropRewardContext.LoadRewardContainerAnimator();
        SetupZoomIn();
    }

    public override void OnEnd()
    {
        base.OnEnd();
        //assets can now be disabled (if any was instantiated)
        m_SubmapRewardContainer.gameObject.SetActive(false);
    }

    public override void UpdateState()
    {
        base.UpdateState();
        // The plain ratio fades the overlay in, unlike the zoom-out states, which pass 1 - ratio.
        CrossfadeAssetAndAnimation(m_CrossfadeRatio);
    }

    public override string GetNextStateId()
    {
        return eSupplyDropRewardStateId.REQUIREMENTCHECK_STATE;
    }
}
