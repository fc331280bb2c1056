using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Appliance context with one treat container slot and ingredient slots. It also decides which of
/// several such appliances should show a hint.
/// </summary>
public class TreatApplianceContext : ApplianceContext
{
	[TypeSafeEnum(typeof(eTreatType))][SerializeField] [Header("Treat Container")] protected string m_AcceptedContainerType;
	[SerializeField] protected FoodItemSlot m_TreatSlot = null;
	[SerializeField] protected bool m_LockTreatOnAdd = true;

	public bool HasTreatContainer
	{
		get { return m_TreatSlot.Item != null && m_TreatSlot.Item is TreatContainer; }
	}

	public FoodItemSlot TreatSlot
	{
		get { return m_TreatSlot; }
	}

	public eTreatType AcceptedContainerType
	{
		get { return m_AcceptedContainerType; }
	}

	public eFoodItemId TreatContainerId
	{
		// A treat type with no mapping gives NONE instead of throwing.
		get { return eTreatType.GET_CONTAINER_ID.ContainsKey( m_TreatType ) ? eTreatType.GET_CONTAINER_ID[ m_TreatType ] : eFoodItemId.NONE; }
	}

	public bool IsContainerEmpty()
	{
		if( HasTreatContainer )
		{
			TreatContainer treatContainer = m_TreatSlot.Item as TreatContainer;
			return treatContainer.FoodItems.Count == 0;
		}

		// With no container this returns true, so "empty" also covers "absent".
		return true;
	}

	public override void OnDispensingStarted()
	{
		base.OnDispensingStarted();

		if( HasTreatContainer )
		{
			TreatContainer treatContainer = m_TreatSlot.Item as TreatContainer;
			// When dispensing starts, the container takes this appliance's treat type and can't be
			// dragged.
			treatContainer.TreatType = m_TreatType;
			treatContainer.IsDraggable = false;
		}

		m_TreatSlot.Item.IsDraggable = false;
	}

	public override void OnDispensingUpdated( float completionRatio )
	{
		base.OnDispensingUpdated( completionRatio );

		for( int ii = 0; ii < m_IngredientSlots.Count; ++ii )
		{
			m_IngredientSlots[ ii ].OnDispensingFromSlot( completionRatio );
		}
	}

	public override void OnDispensingDone()
	{
		base.OnDispensingDone();

		// check for appliance with treat container: add ingredients to it
		if( HasTreatContainer )
		{
			TreatContainer treatContainer = m_TreatSlot.Item as TreatContainer;

			// add all ingredients to treat
			List< FoodItem > foodItems = new List<FoodItem>();
			for( int ii = 0; ii < m_IngredientSlots.Count; ++ii )
			{
				if( m_IngredientSlots[ ii ].Item != null )
				{
					foodItems.Add( m_IngredientSlots[ ii ].Item );
				}
			}
			// Only non-null slot items are passed, so empty slots add nothing.
			treatContainer.AddItems( foodItems );

			treatContainer.IsDropZoneLockedByAppliance = false;
			treatContainer.IsDraggable = true;
		}
		else // if this is the last appliance in the chain, finish the treat
		{
			for( int ii = 0; ii < m_IngredientSlots.Count; ++ii )
			{
				if( m_IngredientSlots[ ii ].Item != null )
				{
					m_IngredientSlots[ ii ].Item.OnDragEnd();
				}
			}
		}

		// reset all slots
		for( int ii = 0; ii < m_IngredientSlots.Count; ++ii )
		{
			m_IngredientSlots[ ii ].ResetSlot();
		}

		m_AddedIngredients.Clear();
	}

	public bool CanTreatSatisfyRequest( Request request )
	{
		// A match needs the appliance to be waiting for input or to hold a filled container, the
		// same treat type, and a non-null missing list. An empty list still counts; only null is
		// refused.
		if( m_CurrentState is ApplianceWaitForInputState || !IsContainerEmpty() )
		{
			if( request.TreatType == m_TreatType )
			{

				List<eFoodItemId> missingItems = request.GetMissingRequests(m_TreatType, m_AddedIngredients);
				if (missingItems != null)
				{
					return true;
				}
			}
		}

		return false;
	}

	protected bool IsValidTreatContainer( TreatContainer treatContainer )
	{
		// Accepts only a container of the accepted type that holds no food, and only while the
		// slot is empty.
		if( !HasTreatContainer && treatContainer.TreatType == AcceptedContainerType && treatContainer.FoodItems.Count == 0 )
		{
			return true;
		}

		return false;
	}

	protected override bool IsValidItem( DraggableItem draggedItem )
	{
		// treat container?
		if( draggedItem is TreatContainer )
		{
			TreatContainer  treatContainer = draggedItem as TreatContainer;
			if( IsValidTreatContainer( treatContainer ) )
			{
				return true;
			}
		}

		return base.IsValidItem(draggedItem);
	}

	protected override bool HandleItemDrop( DraggableItem draggedItem )
	{
		// make sure treat slot is not locked
		if( !m_TreatSlot.Lock )
		{
			//treat container?
			if( draggedItem is TreatContainer )
			{
				TreatContainer treatContainer = draggedItem as TreatContainer;
				if( IsValidTreatContainer( treatContainer ) )
				{
					m_TreatSlot.SlotItem( treatContainer );
					// Called after SlotItem has reparented the container, so the snap-back below
					// ends at the slotted position.
					m_TreatSlot.Item.SetInitialPosition();

					// sfx:
					PlayContainerSFX();

					// no more drop zone area
					treatContainer.DropZoneActive = false;
					treatContainer.OnDragEnd( DraggableItem.eDragEndAction.SNAP_BACK );

					if( m_LockTreatOnAdd )
					{
						m_TreatSlot.Item.IsDraggable = false;
					}

					UpdateIngredientIdList();
					return true;
				}
			}
		}

		return base.HandleItemDrop( draggedItem );
	}

	// tries to play hint prioritizing on missing requirements for remote requests
	public override bool PlayReminderHint()
	{
		// respecting requests?
		if( SingletonComponent<HintManager>.Instance.IsRespectingRequests )
		{
			// appliance waiting for input
			if( m_CurrentState is ApplianceWaitForInputState && m_TreatSlot.Item == null )
			{
				// On a waiting appliance with an empty treat slot, the container hint comes first.
				return SingletonComponent<HintManager>.Instance.ShowReminderForSlot( m_TreatSlot, TreatContainerId );
			}
			// ingredient appliance and wait for input states:
			else
			{
				// oposite appliance
				List<TreatApplianceContext> treatAppliances = SingletonComponent<HintManager>.Instance.GetHintablesOfType<TreatApplianceContext>();
				// The opposite appliance is the first hintable one other than this one, or null if
				// this is the only one.
				TreatApplianceContext oppositeAppliance = null;
				for (int ii = 0; ii < treatAppliances.Count; ++ii)
				{
					if (treatAppliances[ii] != this)
					{
						oppositeAppliance = treatAppliances[ii];
						break;
					}
				}

				// first, we try to show a hint to build the current treat, ignoring other requests.
				if (m_CurrentState is ApplianceAddIngredientsState || m_CurrentState is ApplianceAddContainerState)
				{
					if (SingletonComponent<HintManager>.Instance.ActiveRequests != null)
					{
						Request request = null;
						List<eFoodItemId> missingRequests = null;
						// Picks the first request of this treat type that still misses items and
						// that the opposite appliance can't take.
						for (int ii = 0; ii < SingletonComponent<HintManager>.Instance.ActiveRequests.Count; ++ii)
						{
							if (SingletonComponent<HintManager>.Instance.ActiveRequests[ii].TreatType == m_TreatType)
							{
								missingRequests = SingletonComponent<HintManager>.Instance.ActiveRequests[ii].GetMissingRequests(m_TreatType, m_AddedIngredients);
								if (missingRequests != null && missingRequests.Count > 0)
								{
									if (oppositeAppliance == null ||
									   (oppositeAppliance != null && !oppositeAppliance.CanTreatSatisfyRequest(SingletonComponent<HintManager>.Instance.ActiveRequests[ii])))
									{
										request = SingletonComponent<HintManager>.Instance.ActiveRequests[ii];
										break;
									}
								}
							}
						}
						// Returns here even if no request was picked, so the dispensing hint below
						// is only tried for other states.
						return PlayHintForMissingRequestItems(request, missingRequests);
					}
				}
				// treat is ready to be finished
				if (m_CurrentState is ApplianceWaitForInputState)
				{
					return (m_CurrentState as ApplianceWaitForInputState).PlayDispensingHint();
				}

				return false;
			}
		}
		else
		{
			if (m_CurrentState is ApplianceState)
			{
				return (m_CurrentState as ApplianceState).PlayRandomHint(true);
			}
			else
			{
				return false;
			}
		}
	}

	protected override bool PlayHintForMissingRequestItems( Request request, List<eFoodItemId> missingRequestItems )
	{
		if (request != null)
		{
			// oh well: exit cases: if an appliance positioned in a better place can fullfill requirements, we don't hint on this appliance
			if (!request.IsSatisfiedByTreat(m_TreatSlot.Item as TreatContainer) && ShouldOnlyOtherApplianceShowHint(request))
			{
				return false;
			}

			// make sure this request is not handled by any prep station
			List<PrepStation> prepstations = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
			// A prep station holding a filled container that satisfies or partly matches the
			// request takes precedence, and this appliance shows no hint.
			for (int ii = 0; ii < prepstations.Count; ++ii)
			{
				if (prepstations[ii].TreatSlot.Item != null)
				{
					TreatContainer treat = prepstations[ii].TreatSlot.Item as TreatContainer;
					// Empty containers at prep stations don't block the hint.
					if (treat.FoodItems.Count > 0)
					{
						if (request.IsSatisfiedByTreat(treat) || request.GetMissingRequests(treat.TreatType, treat.FoodItems) != null)
						{
							return false;
						}
					}
				}
			}

			// treat slot was cleared? show reminder for it
			if (m_TreatSlot.Item == null)
			{
				SingletonComponent<HintManager>.Instance.ShowReminderForSlot(m_TreatSlot, TreatContainerId);
                return true;
			}
			// treat slot has no treat to be served, any treats have food ingredients, but ingredient slots have no items
			// only show drag when we got a new treat
			else
			{
				if (!IsContainerEmpty())
				{
					// A filled container here is hinted toward the first prep station with a free
					// treat slot; if none is free, the base hint plays.
					int emptyAppliance = prepstations.FindIndex(x => x.TreatSlot.Item == null);
					if (emptyAppliance >= 0)
					{
						SingletonComponent<HintManager>.Instance.ShowDragHint(m_TreatSlot.ReminderAnchor.position, prepstations[emptyAppliance].TreatSlot.ReminderAnchor.position);
						return true;
					}
				}

                return base.PlayHintForMissingRequestItems(request, missingRequestItems);
			}
		}
        else
        {
            return base.PlayHintForMissingRequestItems(request, missingRequestItems);
        }
	}

	/// <summary>
	/// Only other appliances that hold an item are checked. The container's foods are used if it
	/// has any, otherwise the items in that appliance's ingredient slots. A non-null missing list
	/// means the other appliance can fulfil the request.
	/// </summary>
	protected bool CanOtherApplianceFullfilRequest( Request request )
	{
		List<TreatApplianceContext> hintables = SingletonComponent<HintManager>.Instance.GetHintablesOfType<TreatApplianceContext>();
		for( int ii = 0; ii < hintables.Count; ++ii )
		{
			TreatApplianceContext otherAppliance = hintables[ii];
			if( otherAppliance != this && otherAppliance.TreatSlot.Item != null )
			{
				// get the present list of ingredients
				TreatContainer presentTreat = otherAppliance.TreatSlot.Item as TreatContainer;
				List<eFoodItemId> presentFoods = new List<eFoodItemId>();
				if (presentTreat.FoodItems.Count > 0)
				{
					presentFoods.AddRange(presentTreat.FoodItems);
				}
				else
				{
					for (int jj = 0; jj < otherAppliance.IngredientSlots.Count; ++jj)
					{
						if (otherAppliance.IngredientSlots[jj].Item != null)
						{
							presentFoods.Add(otherAppliance.IngredientSlots[jj].Item.FoodItemId);
						}
					}
				}

				List<eFoodItemId> missingItems = request.GetMissingRequests( otherAppliance.TreatType, presentFoods );
				if( missingItems != null )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns true as soon as one other appliance is the better place for the hint. The rules are
	/// checked in order for each other appliance, and the first rule that decides wins.
	/// </summary>
	protected virtual bool ShouldOnlyOtherApplianceShowHint( Request request )
	{
		// check all appliances of the same treatType
		List<TreatApplianceContext> hintables = SingletonComponent<HintManager>.Instance.GetHintablesOfType<TreatApplianceContext>();
		for( int ii = 0; ii < hintables.Count; ++ii )
		{
			TreatApplianceContext otherAppliance = hintables[ ii ];
			if( otherAppliance != this )
			{
                // priority? if they both have empty ingredients, we can hint on either station
                // we are trying to say "the right station has empty ingredient slots, the other station doesn't"
                TreatContainer otherAppianceTreat = otherAppliance.TreatSlot.Item as TreatContainer;
                // The other appliance's ingredients are checked against this appliance's treat
                // type.
                var otherMissing = request.GetMissingRequests( TreatType, otherAppliance.m_AddedIngredients );
                // no items registered for ingredients means they are both empty
                // item null for both means: no items
                // item for both means: all recipe done with exact ingredients
                // item null for this means: it has an ingredient
                // item null other means: it has no ingredient
                if (m_AddedIngredients.Count == 0 && otherAppliance.m_AddedIngredients.Count == 0)
                {
                  // Neither appliance has ingredients and both slots are in the same state, so
                  // neither has priority and this one may hint.
                  if( (TreatSlot.Item == null && otherAppianceTreat == null) || (TreatSlot.Item != null && otherAppianceTreat != null) )
                  {
                    return false;
                  }
                }

                // if this appliance is empty and the other one has ingredients, then the other should get priority
                // requirement: this appliance has no treats, has no ingredients added, and other appliance has treats, and its complete
                if (TreatSlot.Item == null && m_AddedIngredients.Count == 0)
                {
                  if (otherAppianceTreat != null && otherMissing != null)
                  {
                    return true;
                  }
                }

				// if both treats before IG gets one, since we need to prioritize preparation over the IG hint
				// if the other treat doesn't have one, don't return true, so this hint can be played on ourselves
				if( otherAppianceTreat != null && !otherAppliance.IsContainerEmpty() )
				{
					// other container requires flavour/crushed ice, which is only provided by IG
					bool goForIG = false;
					// The loop condition also handles a null missing list.
					for (int jj = 0; otherMissing != null && jj < otherMissing.Count; ++jj)
					{
						eFoodItemType type = eFoodItemId.GET_TYPE[otherMissing[jj]];
						if (type == eFoodItemType.FLAVOUR || type == eFoodItemType.CRUSHED_ICE)
						{
							goForIG = true;
							break;
						}
					}

					// only true if other container needs ingredients
					if (goForIG)
                    {
                        return true;
                    }
				}

				// go through the requests and see if if there's any request that should go on the other appliance
				ApplianceWaitForInputState waitForInputState = otherAppliance.CurrentState as ApplianceWaitForInputState;
				// The other appliance must hold strictly more ingredients, and its container must
				// still be empty.
				if( m_AddedIngredients.Count < otherAppliance.m_AddedIngredients.Count )
				{
					for( int jj = 0; jj < SingletonComponent<HintManager>.Instance.ActiveRequests.Count; ++jj )
					{
						if( SingletonComponent<HintManager>.Instance.ActiveRequests[ jj ] != null )
						{
							List<eFoodItemId> missingItems = SingletonComponent<HintManager>.Instance.ActiveRequests[ jj ].GetMissingRequests(TreatType, otherAppliance.m_AddedIngredients);
							if( missingItems != null && otherAppliance.m_AddedIngredients.Count > m_AddedIngredients.Count && otherAppliance.IsContainerEmpty() )
							{
                                // if this request, *other appliance* is probably better
                                if( waitForInputState == null || request == SingletonComponent<HintManager>.Instance.ActiveRequests[jj] )
								{
									return true;
								}
							}
						}
					}
				}
			}
		}

		// other appliances have no reason to show hint, so this appliance can go.
		return false;
	}

	private void PlayContainerSFX()
	{
		// The placement sound depends on the treat type; any type not listed uses the cup sound.
		if( m_TreatType == eTreatType.MILKSHAKE || m_TreatType == eTreatType.BANANA_SPLIT )
		{
			AudioManager.Instance.PlaySFX( "SSCICI_IG_GlassPlaced", false, 0, 1 );
		}
		else if( m_TreatType == eTreatType.SOFT )
		{
			AudioManager.Instance.PlaySFX( "SSCICI_IG_BowlPlaced", false, 0, 1 );
		}
		else
		{
			AudioManager.Instance.PlaySFX( "SSCICI_IG_Cup", false, 0, 1 );
		}
	}
}
