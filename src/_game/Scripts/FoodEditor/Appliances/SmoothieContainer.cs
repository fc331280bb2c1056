/*
 * Caps a smoothie at two fruit slices. AddItem counts each fruit slice that the base class
 * accepts, and GetValidSlot returns no slot for further slices once the count reaches the cap.
 * OnInitialize resets the count. FruitToppingExclusions exposes an empty, read-only list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// smoothie container
/// only allows 2 slices to be placed on it
/// </summary>
public class SmoothieContainer : TreatContainer
{
	private const int MAX_NB_FRUIT_SLICES = 2;
    protected int m_CurrentNbFruitSlices = 0;
    
    public override bool AddItem( FoodItem foodItem )
	{
		// The count changes only after the base class reports a successful add, so rejected items
		// are never counted.
		bool addItemSuccessful = base.AddItem( foodItem );
		//if successful, track how many slices we have
		if( addItemSuccessful && foodItem.GetFoodItemType() == eFoodItemType.FRUIT_SLICE )
		{
			m_CurrentNbFruitSlices++;
            // The placed visual uses the item's own colour ramp, index and amount.
            foodItem.ColorRampPlacedVisual(foodItem.ColourRamp, foodItem.ColourRampIndex, foodItem.ColourRampAmount);
		}
		return addItemSuccessful;
	}

	protected override FoodItemSlot GetValidSlot( eFoodItemType foodItemType )
	{
		// A third fruit slice gets null here. Other item types still go to the base class's slot
		// search.
		if( foodItemType == eFoodItemType.FRUIT_SLICE && m_CurrentNbFruitSlices >= MAX_NB_FRUIT_SLICES )
		{
			return null;
		}

		return base.GetValidSlot( foodItemType );
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_CurrentNbFruitSlices = 0;
	}

	/// <summary>
	/// Shared by all instances and never filled, so AsReadOnly returns an empty view that callers
	/// cannot modify.
	/// </summary>
	private static readonly List<eFoodItemId> FRUIT_TOPPING_EXCLUSIONS = new List<eFoodItemId>();

    public override IList<eFoodItemId> FruitToppingExclusions
    {
        get
        {
            return FRUIT_TOPPING_EXCLUSIONS.AsReadOnly();
        }
    }
}
