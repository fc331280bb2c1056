using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Frozen yogurt appliance. It waits for every slot before building its ingredient list, expands
/// yogurt request ids into yogurt plus fruit, and decides when another treat appliance should show
/// the hint instead.
/// </summary>
public class FrozenYogurtApplianceContext : TreatApplianceContext
{
    // Overrides.
    #region TreatApplianceContext
    protected override void UpdateIngredientIdList()
    {
        // Wait until all ingredient slots are filled before processing the resulting ingredient list.
        bool areAllSlotsFilled = true;
        // An empty slot list leaves this true, so the base update still runs.
        m_IngredientSlots.ForEach((x) => { areAllSlotsFilled &= x.IsSlotFilled(); });

		if (areAllSlotsFilled)
        {
		   base.UpdateIngredientIdList();
		}
    }

    protected override void ParseMissingRequestItems(ref List<eFoodItemId> missingRequestItems)
    {
        base.ParseMissingRequestItems(ref missingRequestItems);

		// Find froyo item in request.
		int yogurtDataIndex = missingRequestItems.FindIndex(x => {
            // Ids with no type entry are skipped instead of being looked up.
            return eFoodItemId.GET_TYPE.ContainsKey(x) && eFoodItemId.GET_TYPE[x] == eFoodItemType.YOGURT;
		});

		if (yogurtDataIndex >= 0)
        {
		    eFoodItemId yogurtFoodItemId = missingRequestItems[yogurtDataIndex];

		    // Start parsing list and add fruit ingredients (if frozen yogurt is not base).
            missingRequestItems.Clear();
            // The whole missing list is replaced by the first yogurt id's parsed yogurt and fruit;
            // any other missing items from the base are dropped.
            missingRequestItems.AddRange(FrozenYogurtContainer.ParseYogurtItemId(yogurtFoodItemId, true));
		}
    }

	protected override bool ShouldOnlyOtherApplianceShowHint(Request request)
    {
        // Returns true as soon as any other treat appliance qualifies to show the combine hint in
        // place of this one.
        List<TreatApplianceContext> treatAppliances = HintManager.Instance.GetHintablesOfType<TreatApplianceContext>();
        for (int i = 0; i < treatAppliances.Count; ++i)
        {
            TreatApplianceContext otherTreatAppliance = treatAppliances[i];
            if (otherTreatAppliance != this)
            {
                TreatContainer otherTreatContainer = otherTreatAppliance.TreatSlot.Item as TreatContainer;

                // Cache ingredient lists for other appliances.    
                List<eFoodItemId> applianceOtherIngredients = new List<eFoodItemId>();
                List<eFoodItemId> treatSlotIngredientIdsList = new List<eFoodItemId>();

                for (int j = 0; j < otherTreatAppliance.IngredientSlots.Count; ++j)
                {
                    if (otherTreatAppliance.IngredientSlots[j].IsSlotFilled())
                    {
                        applianceOtherIngredients.Add(otherTreatAppliance.IngredientSlots[j].Item.FoodItemId);
                    }
                }

                for (int j = 0; j < IngredientSlots.Count; ++j)
                {
                    if (IngredientSlots[j].IsSlotFilled())
                    {
                        treatSlotIngredientIdsList.Add(IngredientSlots[j].Item.FoodItemId);
                    }
                }

                // Lifes easier if we early out when neither this nor 'otherTreatAppliance' has any ingredients added.
                if (applianceOtherIngredients.Count == 0 && treatSlotIngredientIdsList.Count == 0)
                { 
                    // With no ingredients on either side, both or neither holding a container
                    // means no preference; a mixed case falls through to the base test.
                    if ((TreatSlot.Item == null && otherTreatContainer == null) ||
                        (TreatSlot.Item != null && otherTreatContainer != null))
                    {
                        return false;
                    }
                }

                /* Cases where other treat appliance should show the combine hint:
                 * 1) this is the base and 'otherTreatAppliance' is the ingredient
                 * 2) 'otherTreatAppliance' is the base and this is the ingredient
                 * 3) this is the base and 'otherTreatAppliance' is NOT the ingredient - meaningless hint as it would need another ingredient to create combination.
                 */

                // Ingredient test.
                if (treatSlotIngredientIdsList.Count == 0 && applianceOtherIngredients.Count == 1 &&
                    (string)applianceOtherIngredients[0] == (string)eFoodItemType.YOGURT)
                {
                    // The other appliance holds exactly one ingredient, matching the yogurt type
                    // string, and this one holds none.
                    return true;
                }

                // Base test.
                if (TreatSlot.Item == null && otherTreatContainer != null && applianceOtherIngredients.Count == 0 && treatSlotIngredientIdsList.Count <= 0)
                {
                    // This appliance has no container and the other has one, with no ingredients
                    // on either.
                    return true;
                }

                /* If 'otherTreatAppliance' holds the fruits it should show the combination hint but NOT visvae versa.
                 * Test: froyo has more ingredients than the other treat slot or has at least fruit. */
                for (int j = 0; j < HintManager.Instance.ActiveRequests.Count; ++j)
                {
                    // Only frozen yogurt requests can favour the other appliance.
                    if (HintManager.Instance.ActiveRequests[j].TreatType != eTreatType.FRO_YO)
                    {
                        continue;
                    }

                    eFoodItemId appliancesRequestedFruitId = eFoodItemId.NONE;
                    List<eFoodItemId> frozenYogurtRequest = HintManager.Instance.ActiveRequests[j].Requests;

                    // Parse out yogurt from the request.
                    for (int k = 0; k < frozenYogurtRequest.Count; ++k)
                    {
                        if (eFoodItemId.GET_TYPE[frozenYogurtRequest[k]] == eFoodItemType.YOGURT)
                        {
                            // Use the yogurt's parsed ingredient list, yogurt plus its fruit, as
                            // the request to match against.
                            frozenYogurtRequest = FrozenYogurtContainer.ParseYogurtItemId(frozenYogurtRequest[k], true);
                            break;
                        }
                    }

                    // Remove current ingredients from the request.
                    for (int k = 0; k < applianceOtherIngredients.Count; ++k)
                    {
                        // Each Remove takes out one matching entry. Only matched fruit slices are
                        // recorded, and the last one wins.
                        if (frozenYogurtRequest.Remove(applianceOtherIngredients[k]))
                        {
                            if (eFoodItemId.GET_TYPE[applianceOtherIngredients[k]] == eFoodItemType.FRUIT_SLICE)
                            {
                                appliancesRequestedFruitId = applianceOtherIngredients[k];
                            }
                        }
                    }

                    // Classification test.
                    if (applianceOtherIngredients.Count > treatSlotIngredientIdsList.Count || // Appliance that has more toppings than this is better.
                        (appliancesRequestedFruitId != eFoodItemId.NONE && !treatSlotIngredientIdsList.Contains(appliancesRequestedFruitId))) // Appliance that has the required fruit.
                    {
                        // The other appliance has more ingredients, or holds a requested fruit
                        // this one lacks.
                        return true;
                    }
                }
            }
        }

        // No other appliance qualified, so this one may show its own hint.
        return false;
    }
    #endregion
}
