using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

/// <summary>
/// A treasure chest of decorations. It opens once the player has as many stars as it costs.
/// Chests take their cost from the "ChestCost" table in the order they are delivered, whatever
/// the character: the first chest delivered costs the first entry, and so on (the last entry
/// past the end of the table). A chest not yet given a cost has index -1 and costs nothing.
/// </summary>
public class ChestRewardInfo : SupplyDropRewardInfo
{
	#region Constants

	protected const string STAR_COST_INDEX_KEY = "StarCostIndex";
	public const int NO_STAR_COST_INDEX = -1;

	#endregion // Constants


	#region Protected Variables

	protected int m_StarCostIndex = NO_STAR_COST_INDEX;
	protected int m_StarCost = 0;

	#endregion // Protected Variables


	#region Properties

	/// <summary>
	/// Index of the chest's cost in the ChestCost table; -1 until a cost is assigned.
	/// </summary>
	public int StarCostIndex
	{
		get { return m_StarCostIndex; }
	}

	/// <summary>
	/// Number of stars needed to open the chest.
	/// </summary>
	public int StarCost
	{
		get { return m_StarCost; }
	}

	#endregion // Properties


	#region Public Functions

	/// <summary>
	/// Gives the chest the cost at <paramref name="index"/> of <paramref name="chestCosts"/>.
	/// A negative index leaves it without a cost.
	/// </summary>
	public void SetChestCost(List<int> chestCosts, int index)
	{
		m_StarCostIndex = index < 0 ? NO_STAR_COST_INDEX : index;
		SetChestCost(chestCosts);
	}

	/// <summary>
	/// Updates the cost from <paramref name="chestCosts"/> at the chest's index.
	/// </summary>
	public void SetChestCost(List<int> chestCosts)
	{
		if (m_StarCostIndex < 0 || chestCosts == null || chestCosts.Count == 0)
		{
			m_StarCost = 0;
			return;
		}

		m_StarCost = chestCosts[m_StarCostIndex < chestCosts.Count ? m_StarCostIndex : chestCosts.Count - 1];
	}

	public override void Serialize(Hashtable data)
	{
		base.Serialize(data);
		if (data != null)
		{
			data[STAR_COST_INDEX_KEY] = m_StarCostIndex;
		}
	}

	public override void Reset()
	{
		m_StarCostIndex = NO_STAR_COST_INDEX;
		m_StarCost = 0;
		base.Reset();
	}

	#endregion // Public Functions


	#region Protected Functions

	protected override void Deserialize(Hashtable data)
	{
		base.Deserialize(data);
		m_StarCostIndex = data.GetValue<int>(STAR_COST_INDEX_KEY, NO_STAR_COST_INDEX);
		if (m_StarCostIndex < 0)
		{
			m_StarCostIndex = NO_STAR_COST_INDEX;
		}
		m_StarCost = 0;
	}

	#endregion // Protected Functions
}
