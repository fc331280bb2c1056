/*
 * eInGameFtuxStateId is a type-safe enum of state ids that converts implicitly to and from string.
 * InGameFtuxContext is the shared base for in-game FTUX flows. Initialize stores the slot
 * controller and disposal unit and loads the completion flag. If the FTUX is enabled and not yet
 * done, it runs the subclass's SetInitialState and blocks dispenser touches until the first
 * customer reaches a slot. While a state is current, Update reapplies the FTUX restrictions every
 * frame; CompleteFtux saves completion and lifts them. Two statics, the lock owner and the
 * customer in focus, are shared by every context instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class eInGameFtuxStateId : TypeSafeEnum
{
	public static implicit operator eInGameFtuxStateId(string value)
	{
		return CastedImplicitOperator<eInGameFtuxStateId>(value);
	}

	public static implicit operator string(eInGameFtuxStateId typeSafeEnum)
	{
		return typeSafeEnum.Value;
	}
	
	public static readonly eInGameFtuxStateId TREAT_CONTAINER_FTUX_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId ICE_CREAM_FLAVOUR_FTUX_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId SAUCE_AND_TOPPING_FTUX_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId WAIT_FOR_NEW_REQUEST_OF_TYPE_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId WAIT_FOR_NEW_REQUEST_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId FULFILL_REQUEST_FTUX_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId FTUX_COMPLETED_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId HIGHTLIGHT_REQUEST_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId HIGHTLIGHT_HEARTS_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId HIGHTLIGHT_STARMETER_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId APPLIANCE_INGREDIENT_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId APPLIANCE_INGREDIENT_2_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId APPLIANCE_DISPENSING_FTUX_STATE = new eInGameFtuxStateId();
	public static readonly eInGameFtuxStateId APPLIANCE_TO_PREP_AREA_FTUX_STATE = new eInGameFtuxStateId();
}

public abstract class InGameFtuxContext : Context
{
	#region Properties
	public eTreatType TreatType
	{ 
	    get { return (eTreatType)m_TreatType; } 
	}
	public SlotController SlotController
	{ 
		get { return m_SlotController; } 
	}
	public CustomerSlot CustomerInFocus
	{
		get
		{
			// A slot whose customer has left is dropped here, so callers get null rather than an
			// empty slot.
			if (m_CustomerInFocus != null && m_CustomerInFocus.Customer == null)
			{
				m_CustomerInFocus = null;
			}
			
			return m_CustomerInFocus;
		}
		set { m_CustomerInFocus = value; }
	}
	public IList<Request> CurrentRequests
	{
		get { return SingletonComponent<HintManager>.Instance.ActiveRequests; }
	}
	protected virtual string SaveKeyFTUXCompletion
	{
		get { return string.Empty; }
	}
	protected bool HasCompletedFTUX
	{
		get { return m_HasCompletedFTUX; }
		// Every assignment is persisted immediately through Save under SaveKeyFTUXCompletion.
		set 
		{ 
			m_HasCompletedFTUX = value; 
			Save();
		}
	}

	[TypeSafeEnumAttribute(typeof(eTreatType))]
	[SerializeField] protected string m_TreatType;
	#endregion
	
	protected Trash m_TreatDisposalUnit;
	private bool m_HasCompletedFTUX;
	private bool m_PreventDisablingOfAutoHints;
	
    private SlotController m_SlotController;
	#region Behaviour
	/// <summary>
	/// Static, so every FTUX context reads and writes the same focused customer.
	/// </summary>
	private static CustomerSlot m_CustomerInFocus = null;

	protected override void Update()
	{
		if (m_CurrentState != null)
		{
			// These static flags are set again each frame while a state runs; CompleteFtux sets
			// them back.
			HeartController.m_FtuxHeartRestriction = true;
			SlotController.m_MoreThanOneCustomerAllowed = false;
			// This disable is skipped if an earlier call set m_PreventDisablingOfAutoHints.
			EnableReminderAutoHints(false);
			base.Update();
		}
	}
	
	protected override void OnDestroy()
    {
        base.OnDestroy();
		// Both statics are cleared whichever context set them.
		if (m_LockOwner != null)
		{
			m_LockOwner = null;
		}
		if (m_CustomerInFocus != null)
		{
			m_CustomerInFocus = null;
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
    }
	
	protected abstract void SetInitialState();
	#endregion
	
	#region Methods
	public virtual void Initialize(SlotController slotController, Trash treatDisposalUnit, bool isFtuxEnabled)
	{
		m_SlotController = slotController;
		m_TreatDisposalUnit = treatDisposalUnit;
		
		Load();
		// Load runs first so that a completion saved earlier skips the initial state and the input
		// block.
		if (isFtuxEnabled && !HasCompletedFTUX)
		{
			SetInitialState();
			BlockInputsBeforeFirstRequest();
		}
	}
	
	public virtual void CompleteFtux()
	{
		HasCompletedFTUX = true;
		ReleaseLock();
		HeartController.m_FtuxHeartRestriction = false;
		SlotController.m_MoreThanOneCustomerAllowed = true;
		EnableReminderAutoHints(true);
		SingletonComponent<HintManager>.Instance.EnableDispenserMultiTouch();
	}
	
	/// <summary>
	/// When ignoreRequestType is false, the search uses the typed overload with m_TreatType. When
	/// it is true, the first request with HasBuiltRequest of any treat type is returned. It returns
	/// null if none qualifies or CurrentRequests is null.
	/// </summary>
	public Request FindFirstRequestOfType(bool ignoreRequestType = false)
	{
		Request request = null;
		if (!ignoreRequestType)
		{
			return FindFirstRequestOfType((eTreatType)m_TreatType);
		}
		else
		{
			if (CurrentRequests != null)
			{
				for (int i = 0; i < CurrentRequests.Count; i++)
				{
					if (CurrentRequests[i].HasBuiltRequest)
					{
						request = CurrentRequests[i];
						break;
					}
				}
			}
		}
		
		return request;
	}

    public Request FindFirstRequestOfType(eTreatType type)
	{
		if (CurrentRequests != null)
		{
			for (int i = 0; i < CurrentRequests.Count; i++)
			{
				if (CurrentRequests[i].HasBuiltRequest && CurrentRequests[i].TreatType == type)
				{
					return CurrentRequests[i];
				}
			}
		}
		return null;
	}
	
	public void EnableTreatDisposalUnit(bool isEnabled)
	{
		if (m_TreatDisposalUnit != null)
		{
			m_TreatDisposalUnit.IsEnabled = isEnabled;
		}
	}
	
	/// <summary>
	/// The prevent flag stays set for later calls, including the per-frame disable from Update,
	/// until another call to this overload changes it.
	/// </summary>
	public void EnableReminderAutoHints(bool isEnabled, bool preventDisabling)
	{
		m_PreventDisablingOfAutoHints = preventDisabling;
		EnableReminderAutoHints(isEnabled);
	}
	
	public void EnableReminderAutoHints(bool isEnabled)
	{
		// Enabling also resets the reminder type to bubbles; disabling leaves the type alone.
		if (isEnabled)
		{
			SingletonComponent<HintManager>.Instance.IsReminderEnabled = true;
			SingletonComponent<HintManager>.Instance.ReminderType = HintManager.eReminderType.REMINDER_BUBBLES;
		}
		else if (!m_PreventDisablingOfAutoHints)
		{
			SingletonComponent<HintManager>.Instance.IsReminderEnabled = false;
		}
	}
	
	#region Multi FTUX
	/// <summary>
	/// Static, so one lock is shared across all contexts.
	/// </summary>
	static InGameFtuxContext m_LockOwner;	

	/// <summary>
	/// The first caller claims a free lock. For example, if A calls first it gets true; B then gets
	/// false until A calls ReleaseLock.
	/// </summary>
	public bool HasLock()
	{		
		if (m_LockOwner == null)
		{
			m_LockOwner = this;
		}
		
		return m_LockOwner == this;
	}

	public void ReleaseLock()
	{
		// Only the owner can release, so calls from other contexts do nothing.
		if (m_LockOwner == this)
		{
			m_LockOwner = null;
		}
	}
	#endregion
	#endregion
	
	#region Save & Load
	protected void Save()
	{
		SaveManager.Instance.Save(SaveKeyFTUXCompletion, m_HasCompletedFTUX);
	}
	
	protected void Load()
	{
		// Defaults to false when nothing is saved under the key.
		m_HasCompletedFTUX = SaveManager.Instance.Load(SaveKeyFTUXCompletion, false);
	}
	#endregion
	
	#region Pre-FTUX State
	protected virtual void BlockInputsBeforeFirstRequest()
	{
		SingletonComponent<HintManager>.Instance.DisableDispenserTouches();
		// This is a one-shot handler: OnFirstCustomerReachedSlot re-enables touches and
		// unsubscribes itself.
		m_SlotController.OnCustomerReachedSlotDelegate += OnFirstCustomerReachedSlot; 
	}
	
	protected void OnFirstCustomerReachedSlot()
	{
		SingletonComponent<HintManager>.Instance.EnableDispenserTouches();
		m_SlotController.OnCustomerReachedSlotDelegate -= OnFirstCustomerReachedSlot;
	}
	#endregion
}
