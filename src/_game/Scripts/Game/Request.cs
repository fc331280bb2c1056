/*
 * Holds a customer request: a treat type and a list of food item ids, built either from raw ids or
 * from an existing TreatContainer. BuildTreatVisual needs FoodItemRequestManager to be set first.
 * It generates a treat base and fills it with items sorted by food-type priority, dropping ids
 * that cannot be placed. IsSatisfiedByTreat and GetMissingRequests compare items as multisets
 * against the visual, not against m_Requests.
 */
using UnityEngine;
using System.Collections.Generic;

public class Request 
{
	/// <summary>
	/// Once a visual exists, its type takes precedence over the stored type.
	/// </summary>
	public eTreatType TreatType { get { return HasBuiltRequest ? m_RequestVisual.TreatType : m_TreatType; } }
	public TreatContainer RequestVisual { get { return m_RequestVisual; } }
	public bool HasBuiltRequest { get { return m_RequestVisual != null; } }
	public FoodItemRequestManager FoodItemRequestManager { get{ return m_FoodItemRequestManager;} set { m_FoodItemRequestManager = value; } }
	public List<eFoodItemId> Requests { get { return m_Requests; } }

	protected FoodItemRequestManager m_FoodItemRequestManager;

	private eTreatType m_TreatType = eTreatType.NONE;
	protected TreatContainer m_RequestVisual;
	private List<eFoodItemId> m_Requests = new List<eFoodItemId>();

	#region public methods
	public void CreateRequest(eTreatType treatType, eFoodItemId[] foodItemIds)
	{
		ClearRequest();
		m_TreatType = treatType;

		// A null array leaves the request with a type but no items.
		if(foodItemIds != null)
		{
			for(int i = 0; i < foodItemIds.Length; ++i)
			{
				m_Requests.Add(foodItemIds[i]);
			}
		}
	}

	public void CreateRequest(TreatContainer treat)
	{
		ClearRequest();
		if(treat != null)
		{
			// Adopts an existing container as the visual, so HasBuiltRequest becomes true without
			// calling BuildTreatVisual.
			m_RequestVisual = treat;
			m_TreatType = treat.TreatType;
			m_Requests.AddRange(treat.FoodItems);
		}
	}

	public void ClearRequest()
	{
		m_TreatType = eTreatType.NONE;
		m_RequestVisual = null;
		m_Requests.Clear();
	}

	public bool IsSatisfiedByTreat(TreatContainer treat)
	{
		// Without a visual, any treat counts as satisfying.
		if(m_RequestVisual == null)
		{
			return true;
		}

		if(treat != null && treat.TreatType == m_RequestVisual.TreatType && treat.FoodItems.Count == m_RequestVisual.FoodItems.Count)
		{
			// Multiset match: each item of the treat must remove one copy from a copy of the
			// request. Example: request [A,A,B] and treat [A,B,B] fail on the second B.
			List<eFoodItemId> tempRequests = new List<eFoodItemId>(m_RequestVisual.FoodItems);
			for(int i = 0; i < treat.FoodItems.Count; ++i)
			{
				if(!tempRequests.Remove(treat.FoodItems[i]))
				{
					return false;
				}
			}

			return true;
		}
		
		return false;
	}

	public List<eFoodItemId> GetMissingRequests(eTreatType containerType, List<eFoodItemId> addedItemIds)
	{
		// Returns the items still needed only when fewer have been added than requested and each
		// added item is part of the request; otherwise null. Example: request [A,B,C] with [B]
		// added gives [A,C]; with [D] added it gives null.
		if(m_RequestVisual != null && containerType == TreatType)
		{
			if(addedItemIds == null) { addedItemIds = new List<eFoodItemId>(); }

			if(addedItemIds.Count < m_RequestVisual.FoodItems.Count)
			{
				List<eFoodItemId> missingItems = new List<eFoodItemId>(m_RequestVisual.FoodItems);
				for(int i = 0; i < addedItemIds.Count; ++i)
				{
					if(!missingItems.Remove(addedItemIds[i]))
					{
						return null;
					}
				}
				return missingItems;
			}
		}
		return null;
	}

	public void BuildTreatVisual()
	{
		// Replaces any previous visual.
		m_RequestVisual = m_FoodItemRequestManager.GenerateTreatBase(m_TreatType);
		if(m_RequestVisual == null)
		{
			Debug.LogError("Could not build request item!");
			return;
		}

		m_RequestVisual.Disable();
		m_RequestVisual.IsDraggable = false;

		InstatiateFoodList();

		m_RequestVisual.ShowPlacedVisual();
		m_RequestVisual.gameObject.SetActive(true);

		// The event fires only after the visual is filled and active.
		GameEvents.Fire(GameEvent.OnInGameTreatCreated, this, m_RequestVisual);
	}
	#endregion

	#region protected methods

	protected void InstatiateFoodList()
	{
		m_Requests.Sort(SortFoodItemsByType);
		
		// The index advances only on success, because RemoveAt shifts the next id into the current
		// slot.
		for(int i = 0; i < m_Requests.Count; ) 
		{
			if(InstantiateFoodItem(m_Requests[i]))
			{
				++i;
			}
			else
			{
				m_Requests.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Sorts in ascending priority; ids with no known type or priority use DEFAULT_PRIORITY.
	/// </summary>
	private int SortFoodItemsByType(eFoodItemId itemId1, eFoodItemId itemId2)
	{
		int priority1 = GetFoodItemPriority(itemId1);
		int priority2 = GetFoodItemPriority(itemId2);
		
		if(priority1 < priority2)
		{
			return -1;
		}
		if(priority1 > priority2)
		{
			return 1;
		}
		return 0;
	}

	private int GetFoodItemPriority(eFoodItemId itemId)
	{
		if(eFoodItemId.GET_TYPE.ContainsKey(itemId))
		{
			eFoodItemType itemType = eFoodItemId.GET_TYPE[itemId];
			if(eFoodItemType.FOOD_TYPE_PRIORITY.ContainsKey(itemType))
			{
				return eFoodItemType.FOOD_TYPE_PRIORITY[itemType];
			}
		}
		return eFoodItemType.DEFAULT_PRIORITY;
	}

	private bool InstantiateFoodItem(eFoodItemId itemId)
	{
		if(m_RequestVisual == null) 
		{
			Debug.LogError("Cannot instantiate food item, the visual's base is null.");
			return false;
		}

		if(m_RequestVisual.HasValidSlot((eFoodItemType)eFoodItemId.GET_TYPE[itemId]))
		{
			// One id may expand into several items. Items that fail to generate are logged and
			// skipped, and the id is dropped only if none succeed or AddItems rejects them.
			List<eFoodItemId> foodList = m_RequestVisual.ParseFoodItemIds(itemId);
			List<FoodItem> foodItemList = new List<FoodItem>();
			FoodItem item = null;
			for(int i = 0; i < foodList.Count; ++i)
			{
				item = m_FoodItemRequestManager.GenerateFoodItem(foodList[i]);
				if(item != null)
				{
					item.Disable();
					item.InitialLocalScale = Vector3.one;
					item.gameObject.SetActive(true);

					foodItemList.Add(item);
				}
				else
				{
					Debug.LogError("Could not generate fooditem " + itemId);
				}
			}

			if(foodItemList.Count == 0)
			{
				return false;
			}

			return m_RequestVisual.AddItems(foodItemList);
		}
		Debug.LogError("Could not find an available slot for fooditem " + itemId);
		return false;
	}
	#endregion
}
