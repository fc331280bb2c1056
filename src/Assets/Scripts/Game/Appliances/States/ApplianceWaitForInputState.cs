using UnityEngine;

/// <summary>
/// Appliance wait for input state.
/// State that provides player with the appliance's Start button and nothing more, finishes when button is tapped
/// </summary>
public class ApplianceWaitForInputState : ApplianceState
{
	/* Protected Variables */
	// Appliance buttons
	[SerializeField]
	protected ApplianceButton m_ApplianceButton = null;

	// Button light assets
	[Header("Button Lights")]
	[SerializeField]
	protected GameObject m_ReadyToDispenseLightAsset = null;
	[SerializeField]
	protected PulseAlpha m_ReadyToDispenseLightGlow = null;
	protected PulseAlpha m_ReadyToDispenseLightAssetPulse;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		
		// Get ready to dispense light assets
		if(m_ReadyToDispenseLightAsset != null)
		{
			// The true argument includes inactive children, so a pulse under a hidden light is
			// still found.
			m_ReadyToDispenseLightAssetPulse = m_ReadyToDispenseLightAsset.GetComponentInChildren<PulseAlpha>(true);
			if(m_ReadyToDispenseLightAssetPulse != null)
			{
				m_ReadyToDispenseLightAssetPulse.Initialize();
			}
			else
			{
				// Without a pulse component the light asset is hidden here and shown by SetActive
				// in CanDispense.
				m_ReadyToDispenseLightAsset.SetActive(false);
			}
		}
		
		if(m_ReadyToDispenseLightGlow != null)
		{
			m_ReadyToDispenseLightGlow.Initialize();
		}
	}
	
	/// <summary>
	/// Raises the state begin event.
	/// </summary>
	public override void OnBegin ()
	{
		base.OnBegin();

		// Register appliance button
		m_ApplianceButton.RegisterObserver(this);

		// Dispense is ready by default
		if(CanDispense())
		{
			EnableApplianceButton();
		}
	}

	/// <summary>
	/// Updates the state every frame.
	/// </summary>
	public override void UpdateState ()
	{
		base.UpdateState();

		// Rechecked every frame so a subclass whose CanDispense becomes true later still enables
		// the button.
		if(CanDispense() && !m_ApplianceButton.IsEnabled)
		{
			EnableApplianceButton();
		}
	}
	
	/// <summary>
	/// Raises the state end event.
	/// </summary>
	public override void OnEnd ()
	{
		base.OnEnd();

		// Unregister appliance button
		m_ApplianceButton.UnregisterObserver(this);
	}

	/// <summary>
	/// Return the Id of the state the state machine should move to after this state.
	/// </summary>
	/// <returns>The next state identifier.</returns>
	public override string GetNextStateId()
	{
		return eApplianceStateId.DISPENSING_STATE;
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
				if ( CanDispense() )
				{
					// This is a standard success case
					OnApplianceButtonFired();
				}
				else
				{
					HintManager.Instance.StopReminder(HintManager.eReminderType.REMINDER_BUBBLES);
					PlayRandomHint(true);
				}
			}
		}
	}

	/// <summary>
	/// Specifies whether appliance state is able to dispense.
	/// </summary>
	/// <returns><c>true</c> if this instance can dispense; otherwise, <c>false</c>.</returns>
	public virtual bool CanDispense()
	{
		// Enable ready to dispense light
		if(m_ReadyToDispenseLightAssetPulse != null)
		{
			m_ReadyToDispenseLightAssetPulse.IsEnabled = true;
		}
		else if(m_ReadyToDispenseLightAsset != null)
		{
			m_ReadyToDispenseLightAsset.SetActive(true);
		}

		// Enable ready to dispense glow effect
		if(m_ReadyToDispenseLightGlow != null)
		{
			m_ReadyToDispenseLightGlow.IsEnabled = true;
		}

		return true;
	}

	/// <summary>
	/// Plays the dispensing hint.
	/// </summary>
	/// <returns><c>true</c>, if Dispensing hint was played, <c>false</c> otherwise.</returns>
	public bool PlayDispensingHint ()
	{
		// The tap hint is shown only on an enabled button; the false result lets callers try
		// another hint.
		if(m_ApplianceButton.IsEnabled)
		{
			HintManager.Instance.ShowTapHint(m_ApplianceButton.TapHintPosition);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Handles the item drop fail.
	/// </summary>
	/// <param name="draggedItem">Dragged item.</param>
	public override void HandleItemDropFail(DraggableItem draggedItem)
	{
		base.HandleItemDropFail(draggedItem);
		
		// Play a hint because we cannot accept any items
		PlayRandomHint(true);
	}
	
	/// <summary>
	/// Enables the appliance button.
	/// </summary>
	protected virtual void EnableApplianceButton()
	{
		m_ApplianceButton.IsEnabled = true;
	}
	
	/// <summary>
	/// Disable the appliance button.
	/// </summary>
	protected virtual void DisableApplianceButton()
	{
		m_ApplianceButton.IsEnabled = false;
	}

	/// <summary>
	/// Occurs when the appliance button is fired.
	/// </summary>
	protected virtual void OnApplianceButtonFired()
	{
		// Setting m_IsDone hands over to DISPENSING_STATE, so the button and lights are turned off
		// before leaving.
		DisableApplianceButton();

		// Disable ready to dispense light
		if(m_ReadyToDispenseLightAssetPulse != null)
		{
			m_ReadyToDispenseLightAssetPulse.IsEnabled = false;
		}
		else if(m_ReadyToDispenseLightAsset != null)
		{
			m_ReadyToDispenseLightAsset.SetActive(false);
		}

		m_IsDone = true;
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
			return HintManager.Instance.ShowReminderForSlot(treatSplitter.TreatSlot, treatSplitter.TreatContainerId);
		}
		else
		{
			return base.PlayRandomHint(isTreatContainer);
		}
	}
}
