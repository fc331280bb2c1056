using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class handles food item prefabs, for the avaliable items for a given truck.
/// This handles getting food items for customers to request, and issues a warning if no items is present in the game.
/// </summary>
public class FoodItemRequestManager
{
	// Does not need to be serialized - makes copies of the dictionary's contents
	protected System.Collections.Generic.Dictionary<eFoodItemId, FoodItem> m_FoodItems = new System.Collections.Generic.Dictionary<eFoodItemId, FoodItem>();
	protected System.Collections.Generic.Dictionary<eTreatType, TreatContainer> m_TreatContainers = new System.Collections.Generic.Dictionary<eTreatType, TreatContainer>();
	protected TruckLayoutProgression m_TruckLayoutProgression;

	public FoodItemRequestManager(TruckLayoutProgression layoutProgression)
	{
		m_TruckLayoutProgression = layoutProgression;
		// Built once here, then rebuilt on demand whenever a lookup finds the dictionary empty.
		CreateDictionaryOfItems();
	}

	public FoodItem GenerateFoodItem(eFoodItemId foodId)
	{
		FoodItem fooditem;
		
		// If the dictionary is empty, try refilling from the dispensers.
		if (m_FoodItems.Count == 0)
		{
			CreateDictionaryOfItems();
			if (m_FoodItems.Count == 0)
			{
				Debug.LogError("No food items in dictionary");
				return null;
			}
		}
		
		if(m_FoodItems.ContainsKey(foodId))
		{
			// Returns a new instance; the stored prefab itself is never handed out.
			fooditem = Object.Instantiate(m_FoodItems[foodId]) as FoodItem;
			return fooditem;
		}
		else
		{
			// An unknown id is replaced by the first stored item of the same food type, in
			// dictionary enumeration order.
			foreach(var item in m_FoodItems.Keys)
			{
				if(eFoodItemId.GET_TYPE[item] == eFoodItemId.GET_TYPE[foodId])
				{
					Debug.LogError("Not a Valid item in Request : " + foodId + " swapping in : " + item);
					fooditem = Object.Instantiate(m_FoodItems[item]) as FoodItem;
					return fooditem;
				}
			}
			
		}
		
		// Null when no stored item shares the requested type.
		return null;
	}
	
	public TreatContainer GenerateTreatBase(eTreatType treat)
	{
		// If the dictionary is empty, try refilling from the dispensers.
		if (m_TreatContainers.Count == 0)
		{
			CreateDictionaryOfItems();
			if (m_TreatContainers.Count == 0)
			{
				Debug.LogError("No treat containers in dictionary");
				return null;
			}
		}
		
		TreatContainer cont = null;
		if(m_TreatContainers.ContainsKey((treat)))
		{
			cont = Object.Instantiate(m_TreatContainers[treat]) as TreatContainer;
			cont.TreatType = treat;
		}
		else
		{
			// An unknown treat falls back to the first stored container. TreatType is set to that
			// container's own key, not the requested one.
			foreach(var item in m_TreatContainers.Keys)
			{
				Debug.LogError("Not a Valid item in Request : " + treat + " swapping in : " + item);
				cont = Object.Instantiate(m_TreatContainers[item]) as TreatContainer;  
				cont.TreatType = item;
				break;
			}
		}
		
		return cont;
	}
	
	private void CreateDictionaryOfItems()
	{
		if(m_TruckLayoutProgression != null)
		{
			// Add all the food and container items from the appropriate truck's food item dispensers
			foreach(Dispenser foodDispenser in m_TruckLayoutProgression.AvailableFoodItemDispensers)
			{
				if(foodDispenser.ItemToDispense != null)
				{
					// Dispensers sharing an id overwrite each other; the last one wins.
					m_FoodItems[foodDispenser.ItemToDispense.FoodItemId] = foodDispenser.ItemToDispense;
				}
			}
			
			// Add container items too
			foreach(KeyValuePair<eTreatType, Dispenser> containerDispenser in m_TruckLayoutProgression.AvailableContainerDispensers)
			{
				if(containerDispenser.Value != null)
				{
					m_TreatContainers[containerDispenser.Key] = (containerDispenser.Value.ItemToDispense as TreatContainer);
				}
			}
		}
		else
		{
			Debug.Log ("No TruckLayoutProgression!");
		}
	}
}
