using UnityEngine;

//intermediate state for the first zoom in the chest reward after clicking on node
public class ChestRewardZoomInState : SupplyDropRewardZoomInState
{
    public override void OnBegin()
    {
        base.OnBegin();
        // The node flag is hidden and the payoff flag shown. ChestRewardDismissedState reverses
        // both.
        if (m_SupplyDropRewardContext.LevelIcon is ChestLevelIcon)
        {
            (m_SupplyDropRewardContext.LevelIcon as ChestLevelIcon).HideFlag(false);
        }

        (m_SupplyDropRewardContext as ChestRewardContext).PayoffFlag.Show(false);
    }
}
