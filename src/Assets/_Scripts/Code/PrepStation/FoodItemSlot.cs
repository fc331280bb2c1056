using UnityEngine;
using System;

[Serializable]
public class FoodItemSlot
{
	[SerializeField] protected Transform m_Anchor = null;
	[SerializeField] protected Transform m_ReminderAnchor = null;
	[TypeSafeEnum( typeof(eFoodItemType) )] [SerializeField] protected string m_AcceptedType = eFoodItemType.NONE.ToString();	// what type of food items should this slot accept

	protected FoodItem m_Owner = null;	// holds the slot. for example, explosion of fruits, might host the slot for the strawberry that wil slot into inside the treat container, so the owner will be the fruit explosion.
	protected FoodItem m_Item = null;	// the item that currently resides in this slot
	protected bool m_Locked = false;	// if locked, no one can manipulate the slot

	public FoodItemSlot(){}
	public FoodItemSlot( Transform anchor, eFoodItemType acceptedType, Transform reminderAnchor = null )
	{
		m_Anchor = anchor;
		// Stored as its string value through the implicit operator.
		m_AcceptedType = acceptedType;
		m_ReminderAnchor = reminderAnchor;
	}

	public Transform Anchor
	{
		get { return m_Anchor; }
	}

	public Transform ReminderAnchor
	{
		// Uses the anchor when no separate reminder anchor is set.
		get { return m_ReminderAnchor == null ? m_Anchor : m_ReminderAnchor; }
	}

	public FoodItem Owner
	{
		get { return m_Owner; }
		set { m_Owner = value; }
	}

	public eFoodItemType OwnerType
	{
		// A slot with no owner reports NONE.
		get { return m_Owner == null ? eFoodItemType.NONE : m_Owner.GetFoodItemType(); }
	}

	public eFoodItemType AcceptedType
	{
		get { return m_AcceptedType; }
	}

	public FoodItem Item
	{
		get { return m_Item; }
	}

	public bool Lock
	{
		get { return m_Locked; }
		set { m_Locked = value; }
	}

	/// <summary>
	/// The order matters. First the item leaves its old slot, then any current occupant is
	/// destroyed, then the new item is parented with zero local position and rotation and unit
	/// scale. Slotting an item into its own slot just re-seats it.
	/// </summary>
	public virtual void SlotItem( FoodItem item )
	{
		// in case this item was in a different slot, unslot the item from the other slot
		if( item.ParentSlot != null )
		{
			item.ParentSlot.UnslotItem();
		}

		// if there's an item already, destroy it
		if( m_Item != null )
		{
			m_Item.OnDragEnd( DraggableItem.eDragEndAction.DESTROY );
			m_Item = null;
		}

		// set the new item
		m_Item = item;
		m_Item.transform.parent = m_Anchor;
		m_Item.transform.localPosition = Vector3.zero;
		m_Item.transform.localEulerAngles = Vector3.zero;
		m_Item.transform.localScale = Vector3.one;
		m_Item.ParentSlot = this;
	}

	public virtual void UnslotItem()
	{
		// The back reference is cleared only if the item still points here, so an item that has
		// already moved keeps its new parent.
		if( m_Item != null && m_Item.ParentSlot == this )
		{
			m_Item.ParentSlot = null;
		}

		// A container that leaves any slot is marked as no longer on the prep station.
		if( m_Item is TreatContainer )
		{
			((TreatContainer) m_Item).IsOnPrepStation = false;
		}

		m_Item = null;
	}
}
