/*
 * Extends the supply-drop reward context for chests. It supplies its own first-time save key, and
 * on initialization it pushes the chest's star cost into the serialized payoff flag so the flag
 * shows that count.
 */
using UnityEngine;

public class ChestRewardContext : SupplyDropRewardContext
{
	#region Const

	public const string SAVE_KEY_FTUX_CHEST_DROP = "IsFtuxChestDropComplete";
	
	#endregion

	#region Data Member

	[SerializeField]
	private PayoffChestFlag m_PayoffFlag = default(PayoffChestFlag);

	#endregion

	#region Properties

	public PayoffChestFlag PayoffFlag
    {
        get 
        {
            return m_PayoffFlag;
        }
    }

	public override string FtuxSaveKey
	{
		get
		{
			return SAVE_KEY_FTUX_CHEST_DROP;
		}
	}

	#endregion

	public override void Initialize (SubMapManager subMapManager, RewardInfo rewardInfo, LevelIcon levelIcon)
	{
		base.Initialize(subMapManager, rewardInfo, levelIcon);
		if(rewardInfo is ChestRewardInfo)
		{
			// Only a chest reward info carries a star cost; any other reward info leaves the
			// flag's count as it was.
			m_PayoffFlag.SetCount ((rewardInfo as ChestRewardInfo).StarCost);
		}
	}
}
