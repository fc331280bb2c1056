/*
 * Appliance state that waits for an empty treat container in the context's treat slot, then
 * finishes and passes control to the add-ingredients state. While active, it forwards container
 * drags to every ingredient slot handler as touch begin and end. When a container it had seen is
 * removed, it hides the slot UI. OnBegin registers the state with the appliance button, and OnEnd
 * unregisters it and shows the slot UI. Taps on a disabled button play reminder hints.
 */
using UnityEngine;

public class ApplianceAddContainerState : ApplianceState
{
	[SerializeField] private ApplianceButton m_ApplianceButton = null;

	private TreatApplianceContext m_TreatContext = null;
	private bool m_HadContainer = false;
	private bool m_WasDragged = false;

	/// <summary>
	/// Casts the shared appliance context on demand and retries the cast on each access until it
	/// yields a treat context.
	/// </summary>
	private TreatApplianceContext TreatContext
	{
		get
		{
			if( m_TreatContext == null )
			{
				m_TreatContext = m_ApplianceContext as TreatApplianceContext;
			}
			return m_TreatContext;
		}
	}

	public override void OnBegin()
	{
		base.OnBegin();

		if( m_ApplianceButton != null )
		{
			m_ApplianceButton.RegisterObserver( this );
		}

		// Without a treat context the state ends at once, and UpdateState then skips all of its
		// work.
		if( TreatContext == null )
		{
			// we can't go forward
			m_IsDone = true;
		}
		else
		{
			// Recording whether a container was already present lets UpdateState tell a removal
			// apart from never having had one.
			m_HadContainer = TreatContext.HasTreatContainer;
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();

		if( TreatContext != null )
		{
			if( TreatContext.TreatSlot.Item != null )
			{
				// m_WasDragged makes each drag notify the slot handlers once when it starts and
				// once when it ends, rather than on every frame.
				if( TreatContext.TreatSlot.Item.IsBeingDragged && !m_WasDragged )
				{
					m_WasDragged = true;

					// lock ingredient slots
					for( int ii = 0; ii < TreatContext.IngredientSlots.Count; ++ii )
					{
						TreatContext.IngredientSlots[ ii ].SlotHandler.OnContainerDragged( TouchableItem.eTouchState.TOUCH_BEGIN, TreatContext.IsContainerEmpty() );
					}
				}
				else if( !TreatContext.TreatSlot.Item.IsBeingDragged && m_WasDragged )
				{
					m_WasDragged = false;

					for( int ii = 0; ii < TreatContext.IngredientSlots.Count; ++ii )
					{
						TreatContext.IngredientSlots[ ii ].SlotHandler.OnContainerDragged( TouchableItem.eTouchState.TOUCH_END, TreatContext.IsContainerEmpty() );
					}
				}
			}

			// Once a container has been seen, the state only watches for its removal, so a later
			// empty container does not end it from this branch.
			if( m_HadContainer )
			{
				// we may have previously had a treat, but maybe it was taken away from us
				if( !TreatContext.HasTreatContainer )
				{
					m_HadContainer = false;

					// hide ui
					for( int ii = 0; ii < TreatContext.IngredientSlots.Count; ++ii )
					{
						TreatContext.IngredientSlots[ ii ].SlotHandler.OnContainerRemoved();
					}
				}
			}
			else
			{
				// if we can go forward
				if( TreatContext.HasTreatContainer && TreatContext.IsContainerEmpty() )
				{
					// Only an empty container completes the state; a container already holding
					// food leaves it waiting.
					m_HadContainer = true;
					m_IsDone = true;
				}
			}
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();

		if( m_ApplianceButton != null )
		{
			m_ApplianceButton.UnregisterObserver( this );
		}

		// show ui
		for( int ii = 0; ii < TreatContext.IngredientSlots.Count; ++ii )
		{
			TreatContext.IngredientSlots[ ii ].SlotHandler.OnContainerAdded();
		}
	}

	public override string GetNextStateId()
	{
		return eApplianceStateId.ADDINGREDIENTS_STATE;
	}

	public override void OnNotify( ISubject subject, object args )
	{
		base.OnNotify( subject, args );

		if( subject is ApplianceButton )
		{
			if( args.ToString().CompareTo( "APPLIANCE_BUTTON_TAPPED" ) == 0 )
			{
				// A tap on an enabled button is ignored here, so hints play only when the button
				// is tapped while disabled.
				if( subject is ApplianceButton && ( (ApplianceButton) subject ).IsEnabled == true  )
				{
					return;
				}

				// stop reminder bubbles
				SingletonComponent<HintManager>.Instance.StopReminder( HintManager.eReminderType.REMINDER_BUBBLES );

				// respecting requests?
				if( SingletonComponent<HintManager>.Instance.IsRespectingRequests )
				{
					// play prioritized reminder hint
					m_ApplianceContext.PlayReminderHint();
				}
				else
				{
					// With requests not respected, this calls this class's override, which shows
					// the container reminder while the slot is empty.
					PlayRandomHint(true);
				}
			}
		}
	}

	public override bool PlayRandomHint( bool isTreatContainer )
	{
		// try to give hand reminder for appliance
		TreatApplianceContext treatContext = ( m_ApplianceContext as TreatApplianceContext );
		// The hint points at the treat slot only while it lacks a container; otherwise the base
		// restarts the reminder timer and returns false.
		if( treatContext != null && !treatContext.HasTreatContainer )
		{
			return SingletonComponent<HintManager>.Instance.ShowReminderForSlot( treatContext.TreatSlot, treatContext.TreatContainerId ); 
		}

		return base.PlayRandomHint(isTreatContainer);
	}

	public override void HandleItemDropFail( DraggableItem draggedItem )
	{
		TreatApplianceContext treatContext = ( m_ApplianceContext as TreatApplianceContext );

		// user dropped in the wrong place?
		if( treatContext != null && !treatContext.HasTreatContainer )
		{
			// A failed drop while the slot has no container re-shows the container reminder before
			// the base handling runs.
			SingletonComponent<HintManager>.Instance.ShowReminderForSlot( treatContext.TreatSlot, treatContext.TreatContainerId );
		}

		base.HandleItemDropFail(draggedItem);
	}
}
