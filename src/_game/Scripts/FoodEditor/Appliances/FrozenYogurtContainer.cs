/*
 * Treats yogurt as a container item that can absorb a fruit slice. ParseYogurtItemId splits a
 * yogurt id into YOGURT plus the fruit id encoded after FRUITY_FRO_YO_PREFIX, and ParseFoodItemIds
 * tries it before falling back to the base parse. AddItems works the other way when items are
 * dropped in: it folds the first fruit slice into the yogurt by tinting it and rewriting its id to
 * the prefix plus the fruit id, then adds only the yogurt and destroys the other items.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class FrozenYogurtContainer : TreatContainer
{
    // Members.
    private readonly static string FRUITY_FRO_YO_PREFIX = eFoodItemId.YOGURT.ToString() + "_";
    
    // Functions.
    public static List<eFoodItemId> ParseYogurtItemId(eFoodItemId itemId, bool addFruits = true)
    {
        // Stays null for any id whose type is not YOGURT, which is how ParseFoodItemIds knows to
        // defer to the base class.
        List<eFoodItemId> foodItemIds = null;

		if (eFoodItemId.GET_TYPE.ContainsKey(itemId) && eFoodItemId.GET_TYPE[itemId] == eFoodItemType.YOGURT)
        {
		    // Parse yogurt item id.
		    foodItemIds = new List<eFoodItemId> { eFoodItemId.YOGURT };

            // Add contained fruits to list, as well.
            if (addFruits)
            {
                string yogurtStringId = (string)itemId;

                // Example froyo with fruits id: FY_Yogurt_FY_Fruit_SlicePlum
                if (yogurtStringId.Contains(FrozenYogurtContainer.FRUITY_FRO_YO_PREFIX))
                {
                    yogurtStringId = yogurtStringId.Replace(FRUITY_FRO_YO_PREFIX, string.Empty);
                    try
                    {
                        // If the remainder is not a valid id, the cast throws
                        // InvalidCastException; the error is logged and the list holds only
                        // YOGURT.
                        eFoodItemId fruitsItemId = (eFoodItemId)yogurtStringId;
                        foodItemIds.Add(fruitsItemId);
                    }
                    catch(InvalidCastException e)
                    {
                        Debug.LogError("Could not cast \"" + yogurtStringId + "\" to eFoodItemId.\nError msg: " + e.ToString());
                    }
                }
                else
                {
                    Debug.LogError("YOGURT is missing fruit flavour details.");
                }
            }

            return foodItemIds;
		}
        return foodItemIds;
    }

    // Overrides.
    #region TreatContainer
    public override List<eFoodItemId> ParseFoodItemIds(eFoodItemId itemId)
    {
		List<eFoodItemId> foodItemIds = FrozenYogurtContainer.ParseYogurtItemId(itemId, true);
		if (foodItemIds != null)
        {
		    return foodItemIds;
		}
		return base.ParseFoodItemIds(itemId);
    }

    public override bool AddItems(List<FoodItem> foodItems)
    {
		int yogurtItemIndex = foodItems.FindIndex(x => {
            return x.FoodItemId == eFoodItemId.YOGURT;
		});

		if (yogurtItemIndex >= 0)
        {
		    FoodItem yogurtItem = foodItems[yogurtItemIndex];
		    // The yogurt is removed from the caller's list, so the destroy loop below and the base
		    // fallback see only the other items.
		    foodItems.RemoveAt(yogurtItemIndex);

		    // Check rest of the items for a fruit slice item.
		    int fruitItemIndex = foodItems.FindIndex(x => {
                return x.GetFoodItemType() == eFoodItemType.FRUIT_SLICE;
		    });

		    if (fruitItemIndex >= 0)
            {
				// Only the first fruit slice is used: its colour ramp tints the yogurt, and its id
				// is appended to the prefix in the format that ParseYogurtItemId reads back.
				yogurtItem.ColorRampPlacedVisual(foodItems[fruitItemIndex].ColourRamp,
                                                 foodItems[fruitItemIndex].ColourRampIndex, 
				                                 foodItems[fruitItemIndex].ColourRampAmount);
		    
                string overwriteFoodItemId = FrozenYogurtContainer.FRUITY_FRO_YO_PREFIX + (string)foodItems[fruitItemIndex].FoodItemId;
                yogurtItem.OverwriteFoodItemId((eFoodItemId)overwriteFoodItemId);
			}

            if (AddItem(yogurtItem))
            {
				// Destroy remaining ingredients because they have been infused or the are packed in container.
				for (int i = 0; i < foodItems.Count; ++i)
                {
					// Once the yogurt is accepted, every remaining item is destroyed, including
					// the fruit that was folded in.
					foodItems[i].OnDragEnd(DraggableItem.eDragEndAction.DESTROY);
				}

				return true;
			}
		}

		return base.AddItems(foodItems);
    }
    #endregion
}
