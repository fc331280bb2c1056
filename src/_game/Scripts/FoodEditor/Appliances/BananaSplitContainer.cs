using UnityEngine;

/// <summary>
/// deals with banana split slot ordering
/// has a flavour added on top of the first banana slice
/// </summary>
public class BananaSplitContainer : TreatContainer
{
	/// <summary>
	/// While a flavour can still be added, only split bananas and flavours get a slot. Once it
	/// can't, every type goes to the base lookup.
	/// </summary>
	protected override FoodItemSlot GetValidSlot( eFoodItemType foodItemType )
	{
		//return immediately if we are adding a banana split or already have all our flavours
		if( foodItemType == eFoodItemType.SPLIT_BANANA
			|| foodItemType == eFoodItemType.FLAVOUR
			|| m_CanAddFlavour == false )
		{
			return base.GetValidSlot( foodItemType );
		}

		return null;
	}

	protected override void BlockSlotsOnAddItem( FoodItem addedItem )
	{
		//lock first slot if we've added a flavour
		//it's always placed on the bottom
		if( addedItem.GetFoodItemType() == eFoodItemType.FLAVOUR )
		{
			// Locking the flavour's slot keeps it fixed at the bottom under later items.
			addedItem.ParentSlot.Lock = true;
		}
	}
}
