/*
 * Ingredient tutorial step for the frozen yogurt machine. Only the slots that accept this step's
 * ingredient type are unlocked and targeted; all others are locked. The missing items are
 * rewritten so that a yogurt order is split into the items FrozenYogurtContainer derives from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FrozenYogurtIngredientFtuxState : ApplianceIngredientFtuxState
{
	[SerializeField]
	protected bool m_FruitsOnly;

	protected override void FindTargetSlots()
	{
		m_TargetSlots.Clear();
		if ((UnityEngine.Object)base.ApplianceContext != (UnityEngine.Object)null)
		{
			for (int i = 0; i < base.ApplianceContext.IngredientSlots.Count; i++)
			{
				if ((string)base.ApplianceContext.IngredientSlots[i].AcceptedType == m_IngredientType)
				{
					base.ApplianceContext.IngredientSlots[i].Lock = false;
					m_TargetSlots.Add(base.ApplianceContext.IngredientSlots[i]);
				}
				else
				{
					base.ApplianceContext.IngredientSlots[i].Lock = true;
				}
			}
		}
	}

	protected override void FindMissingFoodItems()
	{
		base.FindMissingFoodItems();
		if (base.ApplianceContext is TreatApplianceContext && base.ApplianceContext is FrozenYogurtApplianceContext)
		{
			bool isFruitSlice = m_IngredientType == (string)eFoodItemType.FRUIT_SLICE;
			// Only the first yogurt-type missing item is expanded, and the result replaces the
			// whole list, including any other entries.
			int num = m_MissingFoodItems.FindIndex((eFoodItemId x) => eFoodItemId.GET_TYPE.ContainsKey(x) && eFoodItemId.GET_TYPE[x] == eFoodItemType.YOGURT);
			if (num >= 0)
			{
				eFoodItemId foodYogurtItemId = m_MissingFoodItems[num];
				m_MissingFoodItems.Clear();
				m_MissingFoodItems.AddRange(FrozenYogurtContainer.ParseYogurtItemId(foodYogurtItemId, isFruitSlice));
			}
			if (isFruitSlice)
			{
				// For the fruit slice step, plain YOGURT is dropped from the expanded items.
				m_MissingFoodItems.Remove(eFoodItemId.YOGURT);
			}
		}
	}

	protected override void RemoveUnwantedMissingFoodItems()
	{
		// Items with no type mapping are kept.
		m_MissingFoodItems.RemoveAll((eFoodItemId x) => eFoodItemId.GET_TYPE.ContainsKey(x) && eFoodItemId.GET_TYPE[x] != eFoodItemType.YOGURT);
	}
}
