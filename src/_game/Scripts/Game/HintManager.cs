/*
 * Runs the in-game hint system: drop-zone hints while an item is dragged, timed reminders that
 * rotate through registered hintables, reminder bubbles or drag-path hints that point from a
 * dispenser's item to a slot, and tap hints. Drags and active requests start and stop a countdown
 * timer that ticks in Update. When the countdown ends, OnReminderTimerDone asks hintables in
 * priority order to play a reminder. Each hint prefab's done delegate and each bubble route to
 * HideReminder, which runs the caller's one-shot callback and moves the rotation on.
 * m_OnReminderDone is shared by all hint kinds, so a newer Show call replaces a pending callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HintManager : SingletonComponent<HintManager>
{
	public enum eHintPriority
	{
		LOW,
		NEUTRAL,
		HIGH
	}

	public enum eReminderType
	{
		REMINDER_BUBBLES,
		HAND_HINTS
	}

	public enum eTapHintType
	{
		PULSE,
		HAND_HINT
	}
	
	private const string REMINDER_BUBBLE_RESOURCE_PATH = "Prefabs/Hints/ReminderBubble";
	private const string PATH_HINT_RESOURCE_PATH = "Prefabs/Hints/SinglePathHint";
	private const string HAND_TAP_HINT_RESOURCE_PATH = "Prefabs/Hints/HandTapHint";
	private const string PULSE_TAP_HINT_RESOURCE_PATH = "Prefabs/Hints/PulseTapHint";
	private const string CONFIG_KEY_REMINDER_TIME = "InGameReminderDelay";
	private const string CONFIG_KEY_CREATIVITY_LAB_REMINDER_TIME = "CreativityLabReminderDelay";
	private const float DEFAULT_REMINDER_TIME = 5.0f;
	
	// Public properties
	public IList<Request> ActiveRequests { get { return m_ActiveRequests; } }
	public eReminderType ReminderType { get { return m_ReminderType; } set { m_ReminderType = value; } }
	/// <summary>
	/// Order matters in both branches: StartReminderTimer and StopReminderTimer return early while
	/// reminders are disabled, so the flag is set before starting and cleared only after stopping.
	/// </summary>
	public bool IsReminderEnabled 
	{
		get 
		{ 
			return m_IsReminderEnabled; 
		}
		set 
		{ 
			if(m_IsReminderEnabled != value)
			{
				if(value)
				{
					m_IsReminderEnabled = value;
					StartReminderTimer();
				}
				else
				{
					StopReminder();
					StopReminderTimer();
					m_IsReminderEnabled = value;
				}
			}
		}
	}
	public bool IsRespectingRequests 
	{ 
		get 
		{ 
			return m_IsRespectingRequests; 
		} 
		set 
		{ 
			// Chooses the delay config key: true reads InGameReminderDelay and false reads
			// CreativityLabReminderDelay, with 5 seconds when the key is absent. Only later
			// Start(m_ReminderTime) calls pick up the new delay.
			m_ReminderTime = ConfigurationManager.Instance.GetFloatValue(
				value ? CONFIG_KEY_REMINDER_TIME : CONFIG_KEY_CREATIVITY_LAB_REMINDER_TIME, DEFAULT_REMINDER_TIME);
			m_IsRespectingRequests = value;
		} 
	}


	// Private members
	private List<IHintable> m_HintableItems = new List<IHintable>();
	/// <summary>
	/// Read-only view of the last list given to UpdateActiveRequests; null until then, which keeps
	/// the timer from ticking while requests are respected.
	/// </summary>
	private IList<Request> m_ActiveRequests;
	/// <summary>
	/// One dispenser per food item id, filled by SetAvailableDispensers; reminders and touch
	/// toggles look dispensers up here.
	/// </summary>
	private Dictionary<eFoodItemId, Dispenser> m_AvailableDispensers = new Dictionary<eFoodItemId, Dispenser>();
	private ReminderBubblePool m_ReminderBubbles = new ReminderBubblePool();
	private List<ReminderBubble> m_ActiveReminderBubbles = new List<ReminderBubble>();
	private Timer m_ReminderHintTimer = new Timer(0.0f);
	private SinglePathHint m_PathHint = null;
	private TapHint m_HandTapHint = null;
	private PulseTapHint m_PulseTapHint = null;
	/// <summary>
	/// Rotation cursor into m_HintableItems; it may grow past Count and is reduced modulo Count
	/// before each use.
	/// </summary>
	private int m_CurrentHintIndex = 0;
	private bool m_HasRegisteredDragEvent = false;
	private bool m_IsReminderTimerStarted = false;
	private float m_ReminderTime = DEFAULT_REMINDER_TIME;
	private eReminderType m_ReminderType = eReminderType.HAND_HINTS;
	private bool m_IsReminderEnabled = true;
	private bool m_IsRespectingRequests = true;
	private System.Action m_OnReminderDone = null;

	// Update is called once per frame
	void Update () 
	{
		if(PauseManager.Instance.IsPaused || !m_IsReminderEnabled)
		{
			return;
		}

		// The countdown runs only after requests have been supplied (even an empty list), or at
		// all times once requests are ignored.
		if(m_ActiveRequests != null || !IsRespectingRequests)
		{
			m_ReminderHintTimer.Update();
		}
	}

	/// <summary>
	/// Unhooks the timer and hint done handlers, but keeps the hint instances themselves.
	/// </summary>
	public override void Clear()
	{
		m_OnReminderDone = null;
		m_ActiveRequests = null;
		m_HintableItems.Clear();
		m_AvailableDispensers.Clear();

		if(m_ReminderHintTimer != null)
		{
			m_ReminderHintTimer.Stop();
			m_ReminderHintTimer.m_OnDone -= OnReminderTimerDone;
		}


		if(m_PathHint != null)
		{
			m_PathHint.OnDoneDelegate -= HideReminder;
		}

		if(m_HandTapHint != null)
		{
			m_HandTapHint.OnDoneDelegate -= HideReminder;
		}

		if(m_PulseTapHint != null)
		{
			m_PulseTapHint.OnDoneDelegate -= HideReminder;
		}

		base.Clear();
	}

	public void SetAvailableDispensers(List<Dispenser> allAvailableDispensers)
	{
		m_AvailableDispensers.Clear();
		foreach(Dispenser dispenser in allAvailableDispensers)
		{
			// Dispensers with no item are skipped, and for a repeated food id the first dispenser
			// in the list wins.
			if(dispenser.ItemToDispense != null && !m_AvailableDispensers.ContainsKey(dispenser.ItemToDispense.FoodItemId))
			{
				m_AvailableDispensers.Add(dispenser.ItemToDispense.FoodItemId, dispenser);
			}
		}
	}

	public void RegisterHintable(IHintable hintable)
	{
		IHintable currentHintable = null;
		// Remembers which hintable the cursor points at so the re-sort below does not move the
		// rotation. Example: list [A,B,C] with index 4 gives 4 % 3 = 1, so B; after adding D and
		// sorting, the index becomes B's new position.
		if(m_HintableItems.Count > 0)
		{
			currentHintable = m_HintableItems[m_CurrentHintIndex % m_HintableItems.Count];
		}

		if(!m_HintableItems.Contains(hintable))
		{
			m_HintableItems.Add(hintable);
		}

		m_HintableItems.RemoveAll(x => x == null);
		m_HintableItems.Sort(PrioritizeHintables);

		if(currentHintable != null)
		{
			// FindIndex gives -1 if the remembered item is gone, and Max turns that into 0.
			m_CurrentHintIndex = Mathf.Max(0, m_HintableItems.FindIndex(x => x == currentHintable));
		}
	}

	public void UnregisterHintable(IHintable hintable)
	{
		IHintable currentHintable = null;
		if(m_HintableItems.Count > 0)
		{
			currentHintable = m_HintableItems[m_CurrentHintIndex % m_HintableItems.Count];
		}

		m_HintableItems.Remove(hintable);

		// If the removed item was the current one, FindIndex returns -1 and the rotation restarts
		// at 0. An emptied list leaves the index unchanged.
		if(currentHintable != null && m_HintableItems.Count > 0)
		{
			m_CurrentHintIndex = Mathf.Max(0, m_HintableItems.FindIndex(x => x == currentHintable));
		}
	}

	public void EnableDispenserTouches()
	{
		foreach(Dispenser dispenser in m_AvailableDispensers.Values)
		{
			dispenser.EnableTouches();
		}
	}

	/// <summary>
	/// Ids with no registered dispenser are ignored. This overload uses ForceEnableTouches, while
	/// the overload without ids uses EnableTouches.
	/// </summary>
	public void EnableDispenserTouches(List<eFoodItemId> foodItemIds)
	{
		for(int i = 0; i < foodItemIds.Count; ++i)
		{
			if(m_AvailableDispensers.ContainsKey(foodItemIds[i]))
			{
				m_AvailableDispensers[foodItemIds[i]].ForceEnableTouches();
			}
		}
	}

	public void DisableDispenserTouches()
	{
		foreach(Dispenser dispenser in m_AvailableDispensers.Values)
		{
			dispenser.DisableTouches(false);
		}
	}

	public void DisableDispenserTouches(List<eFoodItemId> foodItemIds)
	{
		for(int i = 0; i < foodItemIds.Count; ++i)
		{
			if(m_AvailableDispensers.ContainsKey(foodItemIds[i]))
			{
				m_AvailableDispensers[foodItemIds[i]].DisableTouches(true);
			}
		}
	}

	public void EnableDispenserMultiTouch()
	{
		foreach(Dispenser dispenser in m_AvailableDispensers.Values)
		{
			dispenser.EnableMultiTouch();
		}
	}

	public void EnableDispenserMultiTouch(List<eFoodItemId> foodItemIds)
	{
		for(int i = 0; i < foodItemIds.Count; ++i)
		{
			if(m_AvailableDispensers.ContainsKey(foodItemIds[i]))
			{
				m_AvailableDispensers[foodItemIds[i]].EnableMultiTouch();
			}
		}
	}

	public void DisableDispenserMultiTouch()
	{
		foreach(Dispenser dispenser in m_AvailableDispensers.Values)
		{
			dispenser.DisableMultiTouch();
		}
	}

	public void DisableDispenserMultiTouch(List<eFoodItemId> foodItemIds)
	{
		for(int i = 0; i < foodItemIds.Count; ++i)
		{
			if(m_AvailableDispensers.ContainsKey(foodItemIds[i]))
			{
				m_AvailableDispensers[foodItemIds[i]].DisableMultiTouch();
			}
		}
	}

	/// <summary>
	/// Setting the drag flag blocks StartReminderTimer and PlayNextHintReminder until OnDragEnd, so
	/// no reminder interrupts a drag.
	/// </summary>
	public void OnDragBegin(DraggableItem item)
	{
		m_HasRegisteredDragEvent = true;
		StopReminderTimer();

		for(int i = 0; i < m_HintableItems.Count; ++i)
		{
			m_HintableItems[i].PlayDropZoneHint(item);
		}
	}

	public void OnDragEnd(DraggableItem item)
	{
		for(int i = 0; i < m_HintableItems.Count; ++i)
		{
			m_HintableItems[i].StopDropZoneHint(item);
		}
		// The flag must be cleared before StartReminderTimer, which does nothing while a drag is
		// registered.
		m_HasRegisteredDragEvent = false;

		StartReminderTimer();
	}

	public void UpdateActiveRequests(List<Request> requests)
	{
		m_ActiveRequests = requests.AsReadOnly();

		// With no requests the countdown stops; otherwise it starts, and StartReminderTimer
		// ignores the call if it is already running.
		if(m_ActiveRequests.Count == 0)
		{
			StopReminderTimer();
		}
		else
		{
			StartReminderTimer();
		}
	}

	/// <summary>
	/// Returns false, and keeps the previous callback, when the path hint prefab was not loaded.
	/// The hint gets a two-point "nodeList" path from start to end.
	/// </summary>
	public bool ShowDragHint(Vector3 startPosition, Vector3 endPosition, System.Action onReminderDone = null)
	{
		if(m_PathHint != null)
		{
			m_OnReminderDone = onReminderDone;
			List<Vector3> nodeList = new List<Vector3>();
			nodeList.Add(startPosition);
			nodeList.Add(endPosition);

			Dictionary<string, object> paramsDict = new Dictionary<string, object>();
			paramsDict.Add("nodeList", nodeList);
			m_PathHint.StartHint(paramsDict);
		}
		return m_PathHint != null;
	}

	public bool ShowDragHint(Vector3 startPosition, Vector3 endPosition, float apex, System.Action onReminderDone = null)
	{
		if(m_PathHint != null)
		{
			m_OnReminderDone = onReminderDone;
			List<Vector3> nodeList = new List<Vector3>();
			nodeList.Add(startPosition);
			nodeList.Add(endPosition);

			Dictionary<string, object> paramsDict = new Dictionary<string, object>();
			paramsDict.Add("nodeList", nodeList);
			// The extra "apex" entry is the only difference from the two-point overload.
			paramsDict.Add("apex", apex);
			m_PathHint.StartHint(paramsDict);
		}
		return m_PathHint != null;
	}

	public bool ShowReminderForSlot(FoodItemSlot slot, eFoodItemId requestedItem, System.Action onReminderDone = null)
	{
		// In bubble mode a slot that already shows a bubble gets no second one, and the call
		// returns false.
		if(m_ReminderType == eReminderType.REMINDER_BUBBLES)
		{
			for(int i = 0; i < m_ActiveReminderBubbles.Count; ++i)
			{
				if(m_ActiveReminderBubbles[i].TargetSlot == slot)
				{
					return false;
				}
			}
		}

		FoodItem item = null;
		if(m_AvailableDispensers.ContainsKey(requestedItem))
		{
			item = m_AvailableDispensers[requestedItem].ItemToDispense;
		}

		// The result only says whether the requested id has a dispenser with an item. It stays
		// true when the pool is empty or the path hint is missing.
		if(item != null)
		{
			switch(m_ReminderType)
			{
				case eReminderType.REMINDER_BUBBLES:
					m_OnReminderDone = onReminderDone;

					ReminderBubble bubble = m_ReminderBubbles.GetFromPool();
					if(bubble != null)
					{
						bubble.Show(item, slot, HideReminder);
						m_ActiveReminderBubbles.Add(bubble);
					}
					else
					{
						// With no free bubble, HideReminder runs the callback at once and moves
						// the rotation on.
						HideReminder();
					}
					break;
				case eReminderType.HAND_HINTS:
					// The hand hint is drawn from the dispenser item's reminder anchor to the
					// slot's anchor, and ShowDragHint's result is ignored here.
					ShowDragHint(item.ReminderAnchor.position, slot.ReminderAnchor.position, onReminderDone);
					break;
			}
		}

		return item != null;
	}

	public bool ShowReminderForSlot(FoodItemSlot slot, eFoodItemType foodItemType, List<eFoodItemId> excludeList = null, System.Action onReminderDone = null)
	{
		// Collects dispenser ids of the given food type, removes the excluded ones, then picks one
		// at random. Random.Range with int arguments excludes the upper bound, so 3 candidates
		// give an index from 0 to 2.
		List<eFoodItemId> availableItems = new List<eFoodItemId>();
		foreach(eFoodItemId itemId in m_AvailableDispensers.Keys)
		{
			if(eFoodItemId.GET_TYPE.ContainsKey(itemId) && eFoodItemId.GET_TYPE[itemId] == foodItemType)
			{
				availableItems.Add(itemId);
			}
		}

		if(excludeList != null)
		{
			for(int i = 0; i < excludeList.Count; ++i)
			{
				if(availableItems.Contains(excludeList[i]))
				{
					availableItems.Remove(excludeList[i]);
				}
			}
		}

		if(availableItems.Count > 0)
		{
			return ShowReminderForSlot(slot, availableItems[Random.Range(0, availableItems.Count)], onReminderDone);
		}
		return false;
	}

	public void StopAllReminders()
	{
		StopReminder(eReminderType.REMINDER_BUBBLES);
		StopReminder(eReminderType.HAND_HINTS);
	}

	public void StopReminder()
	{
		StopReminder(m_ReminderType);
	}

	public void StopReminder(eReminderType reminderType)
	{
		// The callback is dropped first, so a HideReminder triggered by stopping the hint does not
		// run it.
		m_OnReminderDone = null;
		switch(reminderType)
		{
			case eReminderType.REMINDER_BUBBLES:
				m_ReminderBubbles.HideActiveBubbles();
				break;
			case eReminderType.HAND_HINTS:
				if(m_PathHint != null)
				{
					m_PathHint.StopHint(false);
				}
				break;
		}
	}

	/// <summary>
	/// Returns false only when the chosen tap hint prefab was not loaded; the callback is stored
	/// only on success.
	/// </summary>
	public bool ShowTapHint(Vector3 position, System.Action onReminderDone = null, eTapHintType hintType = eTapHintType.PULSE)
	{
		switch(hintType)
		{
			case eTapHintType.HAND_HINT:
				if(m_HandTapHint != null)
				{
					m_OnReminderDone = onReminderDone;
					m_HandTapHint.transform.position = position;
					m_HandTapHint.StartHint();
				}
				else
				{
					return false;
				}
				break;
			case eTapHintType.PULSE:
				if(m_PulseTapHint != null)
				{
					m_OnReminderDone = onReminderDone;
					m_PulseTapHint.StartHint(position);
				}
				else
				{
					return false;
				}
				break;
		}

		return true;
	}

	public void HideTapHint(eTapHintType hintType = eTapHintType.PULSE)
	{
		m_OnReminderDone = null;

		switch(hintType)
		{
			case eTapHintType.HAND_HINT:
				if(m_HandTapHint != null)
				{
					m_HandTapHint.StopHint(false);
				}
				break;
			case eTapHintType.PULSE:
				if(m_PulseTapHint != null)
				{
					m_PulseTapHint.StopHint(false);
				}
				break;
		}
	}

	/// <summary>
	/// Results keep the priority order of m_HintableItems.
	/// </summary>
	public List<T> GetHintablesOfType<T>() where T : class
	{
		List<T> result = new List<T>();
		for(int i = 0; i < m_HintableItems.Count; ++i)
		{
			if(m_HintableItems[i] is T)
			{
				result.Add(m_HintableItems[i] as T);
			}
		}
		return result;
	}

	public void StartReminderTimer()
	{
		if(!m_IsReminderEnabled)
		{
			return;
		}

		// Does nothing while the countdown runs or a drag is in progress. Starting resets the
		// rotation to index 0, the highest-priority hintable.
		if(!m_IsReminderTimerStarted && !m_HasRegisteredDragEvent)
		{
			m_IsReminderTimerStarted = true;
			m_CurrentHintIndex = 0;
			m_ReminderHintTimer.Start(m_ReminderTime);
		}
	}

	/// <summary>
	/// Restarts the countdown without touching the rotation index, and only if it is already
	/// running.
	/// </summary>
	public void RestartReminderTimer()
	{
		if(m_IsReminderTimerStarted)
		{
			m_ReminderHintTimer.Start(m_ReminderTime);
		}
	}

	public void StopReminderTimer()
	{
		if(!m_IsReminderEnabled)
		{
			return;
		}

		m_IsReminderTimerStarted = false;
		m_ReminderHintTimer.Stop();
		// Stops the reminder on the hintable the cursor points at, after reducing the cursor
		// modulo Count.
		if(m_HintableItems.Count > 0)
		{
			m_CurrentHintIndex = m_CurrentHintIndex % m_HintableItems.Count;
			m_HintableItems[m_CurrentHintIndex].StopReminderHint();
		}
		m_ReminderBubbles.HideActiveBubbles();
	}

	protected override void Initialize()
	{
		base.Initialize();

		ReminderBubble bubblePrefab = Resources.Load<ReminderBubble>(REMINDER_BUBBLE_RESOURCE_PATH);
		if(bubblePrefab != null)
		{
			// Pools 3 bubbles under this object; bubble reminders are unavailable if the prefab is
			// missing.
			m_ReminderBubbles.Initialize(bubblePrefab, transform, 3);
		}

		SinglePathHint pathPrefab = Resources.Load<SinglePathHint>(PATH_HINT_RESOURCE_PATH);
		if(pathPrefab != null)
		{
			m_PathHint = Instantiate(pathPrefab);
			m_PathHint.transform.parent = transform;
			m_PathHint.transform.localPosition = Vector3.zero;
			m_PathHint.transform.localScale = Vector3.one;
			// Every hint's completion goes through HideReminder, which runs the pending callback
			// and continues the rotation.
			m_PathHint.OnDoneDelegate += HideReminder;
		}

		TapHint tapHintPrefab = Resources.Load<TapHint>(HAND_TAP_HINT_RESOURCE_PATH);
		if(tapHintPrefab != null)
		{
			m_HandTapHint = Instantiate(tapHintPrefab);
			m_HandTapHint.transform.parent = transform;
			m_HandTapHint.transform.localPosition = Vector3.zero;
			m_HandTapHint.transform.localScale = Vector3.one;
			m_HandTapHint.OnDoneDelegate += HideReminder;
		}
		
		PulseTapHint pulseTapHintPrefab = Resources.Load<PulseTapHint>(PULSE_TAP_HINT_RESOURCE_PATH);
		if(pulseTapHintPrefab != null)
		{
			m_PulseTapHint = Instantiate(pulseTapHintPrefab);
			m_PulseTapHint.transform.parent = transform;
			m_PulseTapHint.transform.localPosition = Vector3.zero;
			m_PulseTapHint.transform.localScale = Vector3.one;
			m_PulseTapHint.OnDoneDelegate += HideReminder;
		}

		// StartTime holds the configured delay for the argument-less Start() calls in
		// PlayNextHintReminder.
		m_ReminderHintTimer.StartTime = m_ReminderTime;
		m_ReminderHintTimer.m_OnDone += OnReminderTimerDone;

		StartReminderTimer();

		// Overrides the field default of HAND_HINTS, so bubbles are the mode after initialization.
		ReminderType = eReminderType.REMINDER_BUBBLES;
	}

	/// <summary>
	/// Sort comparer that places higher HintPriority before lower.
	/// </summary>
	private int PrioritizeHintables(IHintable hint1, IHintable hint2)
	{
		if(hint1 != null && hint1 != null)
		{
			if(hint1.HintPriority > hint2.HintPriority)
			{
				return -1;
			}
			else if(hint1.HintPriority < hint2.HintPriority)
			{
				return 1;
			}
			return 0;
		}
		else if(hint1 == null && hint2 != null)
		{
			return 1;
		}
		else if(hint1 != null)
		{
			return -1;
		}

		return 0;
	}

	private void OnReminderTimerDone()
	{
		if(m_HintableItems.Count > 0)
		{
			// Tries each hintable at most once, starting at the cursor and wrapping. Example: 3
			// items with index 2 try 2, 0, then 1. The first hintable whose PlayReminderHint
			// returns true ends the search, and the cursor stays on it.
			for(int i = 0; i < m_HintableItems.Count; ++i)
			{
				m_CurrentHintIndex = m_CurrentHintIndex % m_HintableItems.Count;
				if(m_HintableItems[m_CurrentHintIndex].PlayReminderHint())
				{
					return;
				}
				else
				{
					++m_CurrentHintIndex;
				}
			}
		}

		// When no hintable plays, the rotation advances and the countdown restarts.
		PlayNextHintReminder();
	}

	private void PlayNextHintReminder()
	{
		// Advances the rotation and restarts the countdown only while reminders are enabled, the
		// timer is started and no drag is active.
		if(m_IsReminderEnabled && m_IsReminderTimerStarted && !m_HasRegisteredDragEvent)
		{
			++m_CurrentHintIndex;
			m_ReminderHintTimer.Start();
		}
	}

	private void HideReminder()
	{
		HideReminder(null);
	}

	private void HideReminder(ReminderBubble bubble)
	{
		if(m_OnReminderDone != null)
		{
			// The field is cleared before the call, so a callback that shows a new reminder keeps
			// its own new callback.
			System.Action callback = m_OnReminderDone;
			m_OnReminderDone = null;
			callback();
		}

		if(bubble != null)
		{
			if(m_ActiveReminderBubbles.Contains(bubble))
			{
				m_ActiveReminderBubbles.Remove(bubble);
			}

			// The bubble goes back to the pool even if it was not in the active list.
			m_ReminderBubbles.ReturnToPool(bubble);
		}

		PlayNextHintReminder();
	}
}
