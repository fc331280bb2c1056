/*
 * Zooms the reward back out onto its node after a locked chest is dismissed. It restores the flags
 * and the home button, plays the crossfade in reverse, and frees the loaded assets on exit.
 */
using UnityEngine;

//state for the final "zoom out" after when a lock chest is dismissed
public class ChestRewardDismissedState : SupplyDropRewardCrossfadeState
{
    public override void OnBegin()
    {
        base.OnBegin();
        m_SubmapRewardContainer.gameObject.SetActive(true);
        SetupZoomOut();

        if(m_SupplyDropRewardContext.LevelIcon is ChestLevelIcon)
        {
            (m_SupplyDropRewardContext.LevelIcon as ChestLevelIcon).ShowFlag(false);
        }

        (m_SupplyDropRewardContext as ChestRewardContext).PayoffFlag.Hide(false);

        m_SupplyDropRewardContext.FadeHomeButton(false);
    }

    public override void UpdateState()
    {
        base.UpdateState();
        // Passing 1 minus the ratio fades the overlay out, while positions and scales still follow
        // the ratio forward toward the node.
        CrossfadeAssetAndAnimation(1 - m_CrossfadeRatio);
    }

    public override void OnEnd()
    {
        base.OnEnd();
        m_SupplyDropRewardContext.DestroyLoadedAssets();
        SubMapManager.m_StopTimer = false;
    }

    public override string GetNextStateId()
    {
        return eSupplyDropRewardStateId.ONNODE_STATE;
    }
}
