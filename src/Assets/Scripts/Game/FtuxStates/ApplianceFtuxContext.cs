/*
 * Locks the ingredient and container slots of every child appliance while this FTUX runs, and
 * unlocks them when it completes. SetInitialState, the subclass hook that the base Initialize
 * calls, does nothing if a TreatTypeProgression on the same object reports locked. Otherwise it
 * collects the child ApplianceContexts, enters the wait-for-request state and locks their slots.
 * SetTargetContext narrows the active drop zones to one appliance during the flow. CompleteFtux
 * reactivates every drop zone, unlocks everything and sends a completion telemetry event tagged
 * with MachineName.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApplianceFtuxContext : InGameFtuxContext
{
	#region Properties
	public ApplianceContext[] ApplianceContexts
	{
		get { return m_ApplianceContexts; }
	}
	public ApplianceContext ApplianceContext
	{
		get { return m_TargetContext; }
		set { m_TargetContext = value; }
	}
	/// <summary>
	/// The base returns an empty name, so subclasses override it to give the telemetry event in
	/// CompleteFtux its machine name.
	/// </summary>
	public virtual string MachineName
	{
		get { return string.Empty; }
	}
	#endregion
	
	/// <summary>
	/// Filled only by SetInitialState after the TreatTypeProgression check passes; SetTargetContext
	/// and CompleteFtux iterate it.
	/// </summary>
	private ApplianceContext[] m_ApplianceContexts;
	private ApplianceContext m_TargetContext;
	
	#region Methods
	public void SetTargetContext(ApplianceContext targetContext)
	{
		m_TargetContext = targetContext;
		// Only the other appliances are switched off; the target's own IsDropZoneActive is left as
		// it was rather than forced on.
		for (int i = 0; i < m_ApplianceContexts.Length; i++)
		{
			if (m_ApplianceContexts[i] != targetContext)
			{
				m_ApplianceContexts[i].IsDropZoneActive = false;
			}
		}
	}
	
	protected override void SetInitialState()
	{
		TreatTypeProgression treatTypeProgression = GetComponent<TreatTypeProgression>();
		if (treatTypeProgression != null && treatTypeProgression.IsLocked)
		{
			return;
		}
	
		m_ApplianceContexts = GetComponentsInChildren<ApplianceContext>();
		SetCurrentState(eInGameFtuxStateId.WAIT_FOR_NEW_REQUEST_OF_TYPE_STATE);
		for (int i = 0; i < m_ApplianceContexts.Length; i++)
		{
			ToggleApplianceIngredientSlotLocks(m_ApplianceContexts[i], true);
			if (m_ApplianceContexts[i] is TreatApplianceContext)
			{
				TreatApplianceContext treatApplianceContext = m_ApplianceContexts[i] as TreatApplianceContext;
				ToggleContainerSlotLocks(treatApplianceContext, true);
				// Only when the treat type equals the accepted container type are touches on that
				// treat's container dispenser disabled, on top of the slot lock.
				if (treatApplianceContext.TreatType == treatApplianceContext.AcceptedContainerType)
				{
					HintManager hintManager = SingletonComponent<HintManager>.Instance;
					List<eFoodItemId> treatAppliances = new List<eFoodItemId>();
					treatAppliances.Add(treatApplianceContext.TreatContainerId);
					hintManager.DisableDispenserTouches(treatAppliances);
				}
			}
		}
	}
	
	protected void ToggleApplianceIngredientSlotLocks(ApplianceContext applianceContext, bool isLocked)
	{
		for (int i = 0; i < applianceContext.IngredientSlots.Count; i++)
		{
			applianceContext.IngredientSlots[i].Lock = isLocked;
		}
	}
	
	protected void ToggleContainerSlotLocks(TreatApplianceContext treatApplianceContext, bool isLocked)
	{
		treatApplianceContext.TreatSlot.Lock = isLocked;
	}
	
	public override void CompleteFtux()
	{
		base.CompleteFtux();
		for (int i = 0; i < m_ApplianceContexts.Length; i++)
		{
			// Drop zones switched off by SetTargetContext are restored here, for every appliance,
			// not just the target.
			m_ApplianceContexts[i].IsDropZoneActive = true;
			ToggleApplianceIngredientSlotLocks(m_ApplianceContexts[i], false);
			if (m_ApplianceContexts[i] is TreatApplianceContext)
			{
				ToggleContainerSlotLocks(m_ApplianceContexts[i] as TreatApplianceContext, false);
			}
		}
		
		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.MACHINE_FTUX_COMPLETED, MachineName);
	}
	#endregion
}
