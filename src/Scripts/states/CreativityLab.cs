/*
 * Runs one scroller step of a creativity lab. On begin it loads scroller data from Resources by
 * name, clones it and shows the scroller. It then picks a first open slot. Placement and removal
 * callbacks keep a filled-slot count and a 1-based next-slot cursor. The Next button's events are
 * subscribed on begin and unsubscribed on end and destroy; pressing it hides the scroller, whose
 * hidden callback marks the state done. An inactivity timer replays a hint on the Next button or
 * on a random on-screen tile, then restarts itself. AssignContext must set the context before
 * OnBegin, Start or the button handlers use it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreativityLabState : State
{
	public enum eItemType
	{
		APPLIANCE,
		ICE_CREAM,
		TOPPINGS,
		SAUCES,
		FRUIT_SLICES
	}

	/// <summary>
	/// Resources path filled with m_DataName; for a data name Foo it yields
	/// Prefabs/CreativityLab/Foo.
	/// </summary>
	protected const string SCROLLER_DATA_FORMAT = "Prefabs/CreativityLab/{0}";

	#region Editor Defined Fields

	/// <summary>
	/// Stored as a string; Awake copies it to StateId, and OnScrollerShown casts it back to the
	/// enum for the event.
	/// </summary>
	[SerializeField][TypeSafeEnum(typeof(eCreativityLabStateId))] public string m_CreativityLabStateId;
	[SerializeField] protected string m_DataName = string.Empty;

	[SerializeField] protected CreativityLabScroller m_Scroller = null;
	[SerializeField] protected eItemType m_ItemType = eItemType.ICE_CREAM;
	/// <summary>
	/// Slot count used by SetNextSlot to wrap and as the modulus in OnItemPlaced, so it must be at
	/// least 1 or that modulo throws.
	/// </summary>
	[SerializeField] protected int m_NumberOfSlotsToFill = 1;

	[Header("SFX")]
	[SerializeField] protected AudioClip m_ScrollerShowSFX = null;
	[SerializeField] protected AudioClip m_ScrollerHideSFX = null;

	[Header("Hints")]

	[SerializeField] protected List<GameObject> m_HintOutlines = new List<GameObject>();
	[SerializeField] private ParticleSystem m_RippleEffect = null;
	[SerializeField] private float m_InactivityTime = 3f;
	[SerializeField] private float m_NextButtonInactivityTime = 6f;
	#endregion // Editor Defined Fields

	protected CreativityLabContext m_CreativityLabContext = null;
	protected CreativityLabScrollerData m_ScrollerData = null;
	/// <summary>
	/// Drives the Next button (shown at 1 or more) and whether pressing it cancels touches; removal
	/// clamps it at 0.
	/// </summary>
	protected int m_CurrentNumSlotsFilled = 0;

	/// <summary>
	/// 1-based cursor; SetNextSlot turns any value above m_NumberOfSlotsToFill into 1.
	/// </summary>
	protected int m_NextSlotToFill = 1;


	private Timer m_InactivityTimer = new Timer(0f);

	#region Properties

	public eItemType ItemType { get { return m_ItemType; } }
	#endregion // Properties

	#region State

	public override void AssignContext(Context context)
	{
		m_CurrentContext = context;
		// Throws InvalidCastException if the context is not a CreativityLabContext.
		m_CreativityLabContext = (CreativityLabContext)context;
	}

	public override void OnBegin()
	{
		base.OnBegin();

		// If nothing loads, InitializeScroller shows no scroller and sets m_IsDone at once.
		CreativityLabScrollerData data = Resources.Load<CreativityLabScrollerData>(string.Format(SCROLLER_DATA_FORMAT, m_DataName));
		InitializeScroller(data, m_ItemType, m_CreativityLabContext.SharedMaterials);
		SetNextSlot(m_CreativityLabContext.GetFirstAvailableSlot(m_ItemType, 1));

		// Removing before adding leaves exactly one subscription even if OnBegin runs twice
		// without OnEnd.
		m_CreativityLabContext.NextButton.ButtonFiredResponse -= OnNextButtonPressed;
		m_CreativityLabContext.NextButton.ButtonFiredResponse += OnNextButtonPressed;
		m_CreativityLabContext.NextButton.ButtonDownResponse -= OnNextButtonDown;
		m_CreativityLabContext.NextButton.ButtonDownResponse += OnNextButtonDown;
		// The base returns 0; overrides can count items already in slots so the counter starts
		// from them.
		m_CurrentNumSlotsFilled = SelectSlottedItems();

		m_InactivityTimer.m_OnDone = OnInactivityTimerDone;
	}

	public override void OnEnd()
	{
		base.OnEnd();

		ResetState();
	}

	public override string GetNextStateId()
	{
		return null;
	}

	protected virtual void Awake()
	{
		StateId = m_CreativityLabStateId;
	}

	protected override void Start()
	{
		base.Start();

		// Each outline carrying the hint component is anchored to the context transform it names;
		// all start hidden.
		for (int i = 0; i < m_HintOutlines.Count; i++)
		{
			CreativityLabOutlineHint outline = m_HintOutlines[i].GetComponent<CreativityLabOutlineHint>();
			if (outline != null)
			{
				outline.SetTransformAnchor(m_CreativityLabContext.FindTransformOfName(outline.AnchorName));
			}

			m_HintOutlines[i].SetActive(false);
		}
	}

	public override void UpdateState()
	{
		// While paused neither the base update nor the inactivity timer advances, so no hint
		// fires.
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}
		base.UpdateState();

		m_InactivityTimer.Update();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_CreativityLabContext.NextButton.ButtonFiredResponse -= OnNextButtonPressed;
		m_CreativityLabContext.NextButton.ButtonDownResponse -= OnNextButtonDown;
	}
	#endregion // State

	#region CreativityLabState
	public virtual void OnItemPlaced(CreativityLabScrollerDataItem placedItem, int slotNumber)
	{
		m_CurrentNumSlotsFilled++;

		// Searches from the slot after the cursor: with 3 slots and cursor 3, (3 % 3) + 1 = 1;
		// with cursor 1 the search starts at 2.
		SetNextSlot(m_CreativityLabContext.GetFirstAvailableSlot(m_ItemType, (m_NextSlotToFill % m_NumberOfSlotsToFill) + 1));

		placedItem.ToggleSelection(true);
		StartInactivityTimer();

		// slotNumber is 1-based; the guard keeps index slotNumber - 1 in range, e.g. 2 outlines
		// and slot 2 uses index 1.
		if (m_HintOutlines.Count >= slotNumber)
		{
			m_HintOutlines[slotNumber - 1].SetActive(false);
		}
	}

	public virtual void OnItemRemoved(string itemId, int slotNumber)
	{
		// The private overload decrements the count, deselects matching items and restarts the
		// timer; the freed slot then becomes the search start.
		OnItemRemoved(itemId);

		SetNextSlot(m_CreativityLabContext.GetFirstAvailableSlot(m_ItemType, slotNumber));

		if (m_HintOutlines.Count >= slotNumber)
		{
			m_HintOutlines[slotNumber - 1].SetActive(true);
		}
	}

	/// <summary>
	/// Clears counters, deselects every item and shows every outline again.
	/// </summary>
	public virtual void RemoveAllItems()
	{
		m_CurrentNumSlotsFilled = 0;
		m_NextSlotToFill = 1;

		for (int i = 0; i < m_ScrollerData.Items.Count; i++)
		{
			m_ScrollerData.Items[i].ToggleSelection(false);
		}

		for (int j = 0; j < m_HintOutlines.Count; j++)
		{
			m_HintOutlines[j].SetActive(true);
		}
	}

	public virtual void UpdateNextButton()
	{
		if (m_CurrentNumSlotsFilled >= 1)
		{
			m_CreativityLabContext.ShowNextButton(m_RippleEffect);
		}
		else
		{
			m_CreativityLabContext.HideNextButton();
		}
	}

	public virtual int GetNextSlotNumber()
	{
		return m_NextSlotToFill;
	}

	public void Refresh()
	{
		if (m_DataName != null)
		{
			for (int i = 0; i < m_ScrollerData.Items.Count; i++)
			{
				m_ScrollerData.Items[i].Refresh();
			}
		}
	}
	#endregion // CreativityLabState

	#region Evaluations-Utility
	/// <summary>
	/// Called from OnEnd; drops the cloned data, restores counters, unsubscribes the Next button
	/// and hides all outlines.
	/// </summary>
	protected virtual void ResetState()
	{
		m_ScrollerData = null;
		m_CurrentNumSlotsFilled = 0;
		m_CreativityLabContext.NextButton.ButtonFiredResponse -= OnNextButtonPressed;
		m_CreativityLabContext.NextButton.ButtonDownResponse -= OnNextButtonDown;

		m_NextSlotToFill = 1;
		for (int i = 0; i < m_HintOutlines.Count; i++)
		{
			m_HintOutlines[i].SetActive(false);
		}

	}

	protected virtual int InitializeScroller(CreativityLabScrollerData data, eItemType itemType, List<Material> sharedMaterials)
	{
		int numAvailableItems = 0;
		if (data != null)
		{
			// Instantiate clones the loaded asset, so selection changes touch only the copy.
			m_ScrollerData = Instantiate(data);
			m_Scroller.Initialize(m_ScrollerData, itemType, m_CreativityLabContext.ContextStoreLauncher, sharedMaterials);
			m_Scroller.ShowScroller(OnScrollerShown);
			AudioManager.Instance.PlaySFX(m_ScrollerShowSFX);

			for (int i = 0; i < m_ScrollerData.Items.Count; i++)
			{
				if (m_ScrollerData.Items[i].IsAvailable)
				{
					++numAvailableItems;
				}
			}
		}
		else
		{
			m_IsDone = true;
		}
		// Number of items flagged available, or 0 when data is null.
		return numAvailableItems;
	}

	protected virtual void OnNextButtonDown()
	{
		// With no slot filled, all touches are cancelled at press-down; the inactivity timer is
		// stopped either way.
		if (m_CurrentNumSlotsFilled < 1)
		{
			SingletonComponent<TouchManager>.Instance.CancelAllTouches();
		}

		m_InactivityTimer.Stop();
	}

	protected virtual void OnNextButtonPressed()
	{
		m_CreativityLabContext.HideNextButton();
		// OnScrollerHidden runs once hiding finishes and ends the state.
		m_Scroller.HideScroller(OnScrollerHidden);
		AudioManager.Instance.PlaySFX(m_ScrollerHideSFX);
		SingletonComponent<TouchManager>.Instance.CancelAllTouches();
	}

	protected virtual void OnScrollerShown()
	{
		UpdateNextButton();
		GameEvents.Fire(GameEvent.OnCreativityLabScrollerShown, this, (eCreativityLabStateId)m_CreativityLabStateId);
		// The first hint countdown starts only after the scroller reports it is shown.
		StartInactivityTimer();
	}

	protected virtual void OnScrollerHidden()
	{
		if (m_ScrollerData != null)
		{
			m_CreativityLabContext.CleanupSharedMaterials(m_ScrollerData.transform);
		}

		m_Scroller.Clean();

		m_IsDone = true;
	}

	protected virtual int SelectSlottedItems()
	{
		return 0;
	}

	private void OnItemRemoved(string itemId)
	{
		// Clamped so a removal with nothing counted leaves 0, not -1.
		m_CurrentNumSlotsFilled = Mathf.Max(m_CurrentNumSlotsFilled - 1, 0);
		if (m_ScrollerData != null)
		{
			for (int i = 0; i < m_ScrollerData.Items.Count; i++)
			{
				// Every item with this id is deselected, not just the first.
				if (m_ScrollerData.Items[i].ItemId == itemId)
				{
					m_ScrollerData.Items[i].ToggleSelection(false);
				}
			}
		}

		StartInactivityTimer();
	}

	/// <summary>
	/// Uses the Next-button delay while that button is visible, otherwise the general delay.
	/// </summary>
	private void StartInactivityTimer()
	{
		if (m_CreativityLabContext.NextButton.IsVisible)
		{
			m_InactivityTimer.Start(m_NextButtonInactivityTime);
		}
		else
		{
			m_InactivityTimer.Start(m_InactivityTime);
		}
	}

	private void OnInactivityTimerDone()
	{
		if (m_CreativityLabContext.NextButton.IsVisible)
		{
			m_CreativityLabContext.NextButton.PlayHint(m_RippleEffect);
		}
		else
		{
			PlayRippleOnTile();
		}
		// Restarting here makes hints repeat until the timer is stopped.
		StartInactivityTimer();
	}

	private void PlayRippleOnTile()
	{
		List<CreativityLabScrollerDataItem> onScreenItems = m_Scroller.GetOnScreenItems(false);
		if (onScreenItems.Count > 0)
		{
			// Random.Range with int bounds excludes the maximum, so any on-screen item can be
			// picked; an empty list gives no hint.
			onScreenItems[Random.Range(0, onScreenItems.Count)].PlayHint(m_RippleEffect);
		}
	}

	private void SetNextSlot(int slotNumber)
	{
		// With 3 slots, 4 becomes 1 and 2 stays 2.
		m_NextSlotToFill = slotNumber > m_NumberOfSlotsToFill ? 1 : slotNumber;
	}
	#endregion // Evaluations-Utility
}
