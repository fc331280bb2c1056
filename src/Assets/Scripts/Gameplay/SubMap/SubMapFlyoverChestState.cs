/*
 * Chest version of the flyover drop state. It accepts only chest rewards for the sub map's own
 * character. After base delivery it records the chest's cost with the achievement system. After a
 * drop it hides the target icon's flag and hints when the player already has enough stars.
 */
using UnityEngine;

public class SubMapFlyoverChestState : SubMapFlyoverDropState {

    private const string REWARD_NAME = "Chest";

    protected override string RewardName {
        get { return REWARD_NAME; }
    }

    protected override bool IsRewardDroppable(SupplyDropRewardInfo rewardInfo){
        return rewardInfo is ChestRewardInfo && rewardInfo.Character == m_SubMapContext.SubMap.Character;
    }

    protected override void SetDelivered(SupplyDropRewardInfo rewardInfo){
        base.SetDelivered(rewardInfo);
        if(rewardInfo is ChestRewardInfo){
            AchievementManager.Instance.AssignChestRewardCost(rewardInfo as ChestRewardInfo);
        }
    }

    protected override void OnDropped(){
        base.OnDropped();

        if(m_TargetLevel is ChestLevelIcon){
            (m_TargetLevel as ChestLevelIcon).ShowFlag(false);
        }

        if(m_CurrentSupplyDrop is ChestRewardInfo){
            // The hint plays when the cost is at most the star count, e.g. cost 10 with 12 stars.
            if((m_CurrentSupplyDrop as ChestRewardInfo).StarCost <= AchievementManager.Instance.GetNumberOfStars()){
                m_DroppedReward.PlayAvailableHint();
            }
        }
    }
}
