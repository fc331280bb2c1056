/*
 * Shows a level icon that also carries a chest flag. Setting a reward puts the chest's star cost
 * on the flag, and removing the reward hides the flag. The flag saves and restores its own state
 * as a nested table under a separate key.
 */
using System.Collections;
using UnityEngine;

public class ChestLevelIcon : LevelIcon
{
	const string FLAG_INFO_KEY = "FlagInfo";

	[SerializeField]
	[HeaderAttribute("Reward")]	
	protected ChestFlag m_Flag = null;
	
	public override void SetReward(SupplyDropRewardContext reward)
	{
		base.SetReward(reward);
		SetFlagCount(reward);
	}
	
	public override SupplyDropRewardContext RemoveReward()
	{
		HideFlag();
		return base.RemoveReward();
	}
	
	public void ShowFlag(bool immediate = false)
	{
		m_Flag.Show(immediate);
	}
	
	public void SetFlagCount(SupplyDropRewardContext reward)
	{
		ChestRewardInfo chestInfo = reward.SupplyDropInfo as ChestRewardInfo;
		
		// Rewards that are not chest rewards leave the flag's count as it was.
		if(chestInfo != null)
			m_Flag.SetCount(chestInfo.StarCost);
	}
	
	public void HideFlag(bool immediate = false)
	{
		m_Flag.Hide(immediate);
	}

	public override void Serialize(Hashtable hashtable)
	{
		base.Serialize(hashtable);

		Hashtable childTable = new Hashtable();
		m_Flag.Serialize(childTable);
		hashtable.Add(FLAG_INFO_KEY, childTable);
	}

	public override void Deserialize(Hashtable hashtable)
	{
		base.Deserialize(hashtable);

		// A missing key, or a value there that is not a table, leaves the flag's restored state
		// untouched.
		if(hashtable.ContainsKey(FLAG_INFO_KEY) && hashtable[FLAG_INFO_KEY] is Hashtable)
		{
			Hashtable childTable = hashtable[FLAG_INFO_KEY] as Hashtable;
			m_Flag.Deserialize(childTable);
		}
	}
}
