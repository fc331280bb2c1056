using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

/// <summary>
/// A reward dropped on the sub map (a crate or a chest) holding items: the names of the rewards
/// of its achievement, as asset names ("ChocolateIceCream", "Soft", "StrawberryDecorativeLantern" ...).
/// Until its achievement is completed, its items stay locked in the kitchen.
/// </summary>
public class SupplyDropRewardInfo : RewardInfo
{
	#region Constants

	protected const string HAS_BEEN_DELIVERED_KEY = "HasBeenDelivered";

	#endregion // Constants


	#region Protected Variables

	protected List<string> m_RewardContent = new List<string>();
	protected bool m_HasBeenDelivered = false;

	#endregion // Protected Variables


	#region Properties

	/// <summary>
	/// The items the reward holds.
	/// </summary>
	public List<string> RewardContent
	{
		get { return m_RewardContent; }
	}

	/// <summary>
	/// Whether the reward has been dropped on the sub map.
	/// </summary>
	public bool HasBeenDelivered
	{
		get { return m_HasBeenDelivered; }
		set { m_HasBeenDelivered = value; }
	}

	#endregion // Properties


	#region Public Functions

	public override void Initialize(LevelTrigger trigger, Achievement achievement, eCharacterId characterId, Hashtable savedData)
	{
		m_RewardContent.Clear();
		if (achievement != null)
		{
			foreach (Achievement.sReward reward in achievement.Rewards)
			{
				if (!string.IsNullOrEmpty(reward.m_RewardName))
				{
					m_RewardContent.Add(reward.m_RewardName);
				}
			}
		}

		base.Initialize(trigger, achievement, characterId, savedData);
	}

	public override void Serialize(Hashtable data)
	{
		base.Serialize(data);
		if (data != null)
		{
			data[HAS_BEEN_DELIVERED_KEY] = m_HasBeenDelivered;
		}
	}

	public override void Reset()
	{
		m_HasBeenDelivered = false;
		base.Reset();
	}

	#endregion // Public Functions


	#region Protected Functions

	protected override void Deserialize(Hashtable data)
	{
		base.Deserialize(data);
		m_HasBeenDelivered = data.GetValue<bool>(HAS_BEEN_DELIVERED_KEY, false);
	}

	#endregion // Protected Functions
}
