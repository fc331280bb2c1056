using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Appliance add ingredients state.
/// State that provides an ingredient hatch for the player to add and remove ingredients to the current appliance
/// </summary>
public class ApplianceAddIngredientsState : ApplianceState
{
	/* Exposed Variables */
	[SerializeField]
	[Header("Ingredient Hatch")]
	protected ApplianceHatchController m_Hatch = null;
	[SerializeField]
	protected ApplianceButton m_ApplianceButton = null;

	// Filled ingredient slots
	private int m_FilledSlotCount;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

		if(m_Hatch != null)
		{
			m_Hatch.Initialize();
		}
	}

	/// <summary>
	/// Raises the state begin event.
	/// </summary>
	public override void OnBegin ()
	{
		base.OnBegin();
		
		if(m_ApplianceButton != null)
		{
			// Register appliance button
			m_ApplianceButton.RegisterObserver(this);
		}

		// The count is reset each time the state begins, so it only tracks drops made during this
		// visit.
		m_FilledSlotCount = 0;
	}

	/// <summary>
	/// Updates the state every frame.
	/// </summary>
	public override void UpdateState ()
	{
		base.UpdateState();
		
		// Is it time to move to wait for input state
		if(m_FilledSlotCount == m_ApplianceContext.IngredientSlots.Count)
		{
			//make sure isn't animating still
			foreach (ApplianceItemSlot slot in m_ApplianceContext.IngredientSlots)
			{
				if (slot.SlotHandler != null && slot.SlotHandler.IsAnimating)
				{
					return;
				}
			}
			m_IsDone = true;
		}
	}
	
	/// <summary>
	/// Raises the state end event.
	/// </summary>
	public override void OnEnd ()
	{
		base.OnEnd();
		
		// Unregister appliance button
		if(m_ApplianceButton != null)
		{
			m_ApplianceButton.UnregisterObserver(this);
		}
		
		// Close hatch
		if(m_Hatch != null)
		{
			m_Hatch.Close();
		}
	}

	/// <summary>
	/// Return the Id of the state the state machine should move to after this state.
	/// </summary>
	/// <returns>The next state identifier.</returns>
	public override string GetNextStateId()
	{
		return eApplianceStateId.WAITFORINPUT_STATE;
	}
	
	/// <summary>
	/// Raises the notification event.
	/// </summary>
	/// <param name="subject">Subject.</param>
	/// <param name="args">Arguments.</param>
	public override void OnNotify (ISubject subject, object args)
	{
		base.OnNotify(subject, args);

		if(subject is ApplianceButton)
		{
			string notification = args.ToString();

			// Appliance button pressed
			if ( notification.CompareTo("APPLIANCE_BUTTON_TAPPED") == 0 )
			{
				// An enabled button tap is left to the wait-for-input state. A disabled one
				// replaces any bubble reminder with a hint.
				if(subject is ApplianceButton && ((ApplianceButton)subject).IsEnabled)
				{
					// This will be handled in the wait for input state
					return;
				}
				else 
				{
					HintManager.Instance.StopReminder(HintManager.eReminderType.REMINDER_BUBBLES);
					if(HintManager.Instance.IsRespectingRequests)
					{
						m_ApplianceContext.PlayReminderHint();
					}
					else
					{
						PlayRandomHint(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the ingredient hovering event.
	/// </summary>
	/// <param name="draggedItem">Dragged item.</param>
	/// <param name="isHovering">If set to <c>true</c> is hovering.</param>
	public override void HandleItemHover (DraggableItem draggedItem, bool isHovering)
	{
		base.HandleItemHover(draggedItem, isHovering);

		// Open hatch, if given valid food item
		if(m_Hatch != null)
		{
			// The hatch opens only for an item that has a free matching slot, and closes on any
			// hover exit.
			if(isHovering)
			{
				if(GetValidSlot(draggedItem) != null)
				{
					m_Hatch.Open();
				}
			}
			else
			{
				m_Hatch.Close();
			}
		}
	}
	
	/// <summary>
	/// Determines whether the specified item is valid.
	/// </summary>
	/// <returns><c>true</c> if the specified item is valid; otherwise, <c>false</c>.</returns>
	/// <param name="draggedItem">Draggable item.</param>
	public override bool IsValidItem(DraggableItem draggedItem)
	{
		return base.IsValidItem(draggedItem) || GetValidSlot(draggedItem) != null;
	}

	/// <summary>
	/// Handles the item drop fail.
	/// </summary>
	/// <param name="draggedItem">Dragged item.</param>
	public override void HandleItemDropFail(DraggableItem draggedItem)
	{
		base.HandleItemDropFail(draggedItem);

		// Play a hint because we cannot accept any items
		if(HintManager.Instance.IsRespectingRequests)
		{
			m_ApplianceContext.PlayReminderHint();
		}
		else
		{
			// The treat container hint is preferred only when the failed item is itself a
			// TreatContainer.
			PlayRandomHint(draggedItem is TreatContainer);
		}
	}
	
	/// <summary>
	/// Plays the random hint.
	/// </summary>
	/// <param name="isTreatContainer">If set to <c>true</c> play treat container hint to taste splitter.</param>
	public override bool PlayRandomHint(bool isTreatContainer)
	{
		TreatApplianceContext treatSplitter = m_ApplianceContext as TreatApplianceContext;
		// Play treat container hint to out of container state
		if(isTreatContainer && treatSplitter != null && !treatSplitter.HasTreatContainer)
		{
			// The missing treat container is hinted first when requested. Otherwise unfilled slots
			// come first and the container second.
			return HintManager.Instance.ShowReminderForSlot(treatSplitter.TreatSlot, treatSplitter.TreatContainerId);
		}
		else
		{
			// Otherwise find all unfilled slots
			List<ApplianceItemSlot> unfilledSlots = new List<ApplianceItemSlot>();
			for(int i = 0; i < m_ApplianceContext.IngredientSlots.Count; i++)
			{
				if(!m_ApplianceContext.IngredientSlots[i].Lock && !m_ApplianceContext.IngredientSlots[i].IsSlotFilled())
				{
					unfilledSlots.Add(m_ApplianceContext.IngredientSlots[i]);
				}
			}

			// Play hint on random slot
			if(unfilledSlots.Count > 0)
			{
				// Random.Range with int arguments excludes the maximum, so the index is always
				// within the list.
				ApplianceItemSlot slotToHint = unfilledSlots[Random.Range(0, unfilledSlots.Count)];
				return HintManager.Instance.ShowReminderForSlot(slotToHint, slotToHint.AcceptedType);
			}

			// Then hint the missing treat container
			if(treatSplitter != null && !treatSplitter.HasTreatContainer)
			{
				return HintManager.Instance.ShowReminderForSlot(treatSplitter.TreatSlot, treatSplitter.TreatContainerId);
			}

			// Failing all that, just show a random hint
			return base.PlayRandomHint(isTreatContainer);
		}
	}

	/// <summary>
	/// Determines whether a valid item type can be dropped.
	/// </summary>
	/// <returns><c>true</c> if this instance can drop item the specified draggedItem; otherwise, <c>false</c>.</returns>
	/// <param name="draggedItem">Dragged item.</param>
	public override bool HandleItemDrop(DraggableItem draggedItem)
	{
		// Find empty corresponding ingredient slot
		ApplianceItemSlot slot = GetValidSlot(draggedItem);
		if(slot != null && !slot.Lock)
		{
			slot.SlotItem(draggedItem as FoodItem);

			// Slotted items can no longer be dragged. The initial position is set after slotting
			// and before the SNAP_BACK end, so the snap-back target is the slotted position.
			slot.Item.IsDraggable = false;
			slot.Item.SetInitialPosition();

			// Move food item to appliance hatch
			(draggedItem as FoodItem).OnDragEnd(DraggableItem.eDragEndAction.SNAP_BACK);

			// A slot that is not yet full after this drop does not advance the count.
			if(slot.IsSlotFilled())
			{
				m_FilledSlotCount++;
			}

			return true;
		}
		else
		{
			return base.HandleItemDrop(draggedItem);
		}
	}

	protected ApplianceItemSlot GetValidSlot(DraggableItem draggedItem)
	{
		if(draggedItem is FoodItem)
		{
			// Find empty corresponding ingredient slot
			FoodItem foodItem = draggedItem as FoodItem;
			foreach(ApplianceItemSlot slot in m_ApplianceContext.IngredientSlots)
			{
				// Returns the first unlocked, unfilled slot in list order whose accepted type
				// matches the item.
				if(!slot.Lock && IsFoodItemOfType(foodItem.FoodItemId, slot.AcceptedType) && !slot.IsSlotFilled())
				{
					return slot;
				}
			}
		}

		return null;
	}

	protected bool IsFoodItemOfType(eFoodItemId id, eFoodItemType type)
	{
		// An id with no type entry is treated as not matching.
		if(id != null && eFoodItemId.GET_TYPE.ContainsKey(id) && eFoodItemId.GET_TYPE[id] == type)
		{
			return true;
		}

		return false;
	}
}
