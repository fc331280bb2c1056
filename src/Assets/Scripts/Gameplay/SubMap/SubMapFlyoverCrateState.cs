/// <summary>
/// Drops only crate rewards that belong to the open submap's character, and names the crate prefab
/// variant as the one to load.
/// </summary>
public class SubMapFlyoverCrateState : SubMapFlyoverDropState
{
	private const string REWARD_NAME = "Crate";

	protected override string RewardName { get { return REWARD_NAME; } }

	protected override bool IsRewardDroppable(SupplyDropRewardInfo rewardInfo)
	{
		return rewardInfo is CrateRewardInfo && rewardInfo.Character == m_SubMapContext.SubMap.Character;
	}
}
