/*
 * Runs an appliance on the Context state machine. It links a drop zone's verify, hover, drop and
 * failed-drop events to checks made by both the appliance and its current ApplianceState. It keeps
 * a list of the food items in its ingredient slots and registers with HintManager to show outline
 * and reminder hints. Start subscribes to the drop zone and then calls Initialize, which registers
 * for hints and enters the first state; OnDestroy undoes both. Subclasses fill in validity, drop
 * handling, missing-item filtering and the dispensing hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ApplianceContext : Context, IHintable
{
    /// <summary>
    /// Matched against each active request's TreatType in PlayReminderHint and passed to
    /// GetMissingRequests.
    /// </summary>
    [TypeSafeEnum(typeof(eTreatType))][SerializeField] protected string m_TreatType;
    [SerializeField] protected bool m_IsUpgraded;

    [Header("Appliance Drop Zone")]
    [SerializeField] protected DropZone m_DropZone;
    [SerializeField] protected HintManager.eHintPriority m_HintPriority;

    [Header("Center")]
    [SerializeField]
    private Transform m_CenterPoint;

    [Header("Ingredients")]
    [SerializeField] protected List<ApplianceItemSlot> m_IngredientSlots = new List<ApplianceItemSlot>();
    /// <summary>
    /// Rebuilt from the slots by UpdateIngredientIdList and read by PlayReminderHint, so it
    /// reflects the slots only as of the last rebuild.
    /// </summary>
    protected List<eFoodItemId> m_AddedIngredients = new List<eFoodItemId>();

    /// <summary>
    /// Assigned from outside through the callback properties; a null value means the matching
    /// dispensing hook calls nothing.
    /// </summary>
    private Action m_OnDispensingStarted;
    private Action m_OnDispensingDone;

    public string TreatType { get { return m_TreatType; } }
    public bool IsUpgraded { get { return m_IsUpgraded; } }
    public bool IsDropZoneActive { get { return m_DropZone.IsActive; } set { m_DropZone.IsActive = value; } }
    public HintManager.eHintPriority HintPriority { get { return m_HintPriority; } }
    public List<ApplianceItemSlot> IngredientSlots { get { return m_IngredientSlots; } }

    public Action OnDispensingStartedCallback { get { return m_OnDispensingStarted; } set { m_OnDispensingStarted = value; } }
    public Action OnDispensingDoneCallback { get { return m_OnDispensingDone; } set { m_OnDispensingDone = value; } }

    /// <summary>
    /// Null when no state is current or the current state is not an ApplianceState, so every caller
    /// checks it before delegating.
    /// </summary>
    protected ApplianceState CurrentApplianceState { get { return m_CurrentState != null && m_CurrentState is ApplianceState ? m_CurrentState as ApplianceState : null; } }
    public Transform CenterPoint { get { return m_CenterPoint; } }

    protected override void Start()
    {
        base.Start();

        if (m_DropZone != null)
        {
            m_DropZone.OnDropZoneVerification += IsValidItem;
            m_DropZone.OnItemHovering += OnItemHovering;
            m_DropZone.OnItemDropped += OnItemDropped;
            m_DropZone.OnItemDroppedFail += OnItemDroppedFail;
        }

        // Runs after the drop zone handlers are attached, so the first state is entered with
        // events already wired.
        Initialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Skips unregistering when the HintManager instance is already gone.
        if (!SingletonComponent<HintManager>.IsInstanceNull)
        {
            SingletonComponent<HintManager>.Instance.UnregisterHintable(this);
        }

        if (m_DropZone != null)
        {
            m_DropZone.OnDropZoneVerification -= IsValidItem;
            m_DropZone.OnItemHovering -= OnItemHovering;
            m_DropZone.OnItemDropped -= OnItemDropped;
            m_DropZone.OnItemDroppedFail -= OnItemDroppedFail;
        }
    }

    public virtual void Initialize()
    {
        // Takes the first entry of m_States as the starting state; with no states, none is set.
        SingletonComponent<HintManager>.Instance.RegisterHintable(this);

        if (m_States.Count > 0)
        {
            SetCurrentState(m_States[0].StateId);
        }
    }

    public virtual void OnDispensingStarted()
    {
        if (m_OnDispensingStarted != null)
        {
            m_OnDispensingStarted();
        }
    }

    public virtual void OnDispensingUpdated(float completionRatio)
    {

    }

    public virtual void OnDispensingDone()
    {
        if (m_OnDispensingDone != null)
        {
            m_OnDispensingDone();
        }
    }

    /// <summary>
    /// The base accepts nothing; the drop zone's combined check ORs this with the current state's
    /// answer.
    /// </summary>
    protected virtual bool IsValidItem(DraggableItem draggableItem)
    {
        return false;
    }

    protected virtual void HandleItemHover(DraggableItem draggedItem, bool isHovering)
    {

    }

    /// <summary>
    /// The base only refreshes m_AddedIngredients and reports the drop as unhandled.
    /// </summary>
    protected virtual bool HandleItemDrop(DraggableItem draggedItem)
    {
        UpdateIngredientIdList();

        return false;
    }

    /// <summary>
    /// Empty slots are skipped and order follows slot order: slots [X, empty, Y] give [X, Y].
    /// </summary>
    protected virtual void UpdateIngredientIdList()
    {
        m_AddedIngredients.Clear();

        for (int i = 0; i < m_IngredientSlots.Count; i++)
        {
            if (m_IngredientSlots[i].IsSlotFilled())
            {
                m_AddedIngredients.Add(m_IngredientSlots[i].Item.FoodItemId);
            }
        }
    }

    /// <summary>
    /// Only empty slots are checked. The first one whose AcceptedType equals the type of any
    /// missing item gets the reminder. Items without a GET_TYPE entry never match. For example,
    /// with missing [A, B] where only B's type fits slot 2, slot 2 is hinted with B.
    /// </summary>
    protected virtual bool PlayHintForMissingRequestItems(Request request, List<eFoodItemId> missingRequestItems)
    {
        if (request != null && missingRequestItems != null)
        {
            ParseMissingRequestItems(ref missingRequestItems);

            // loop through ingredient slots, and return the first one that has one of the missing items...
            for (int i = 0; i < m_IngredientSlots.Count; i++)
            {
                if (!m_IngredientSlots[i].IsSlotFilled())
                {
                    int index = missingRequestItems.FindIndex(x => eFoodItemId.GET_TYPE.ContainsKey(x) && eFoodItemId.GET_TYPE[x] == m_IngredientSlots[i].AcceptedType);
                    if (index >= 0)
                    {
                        SingletonComponent<HintManager>.Instance.ShowReminderForSlot(m_IngredientSlots[i], missingRequestItems[index]);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Hook for subclasses to change the list in place before slots are matched; the base leaves it
    /// unchanged.
    /// </summary>
    protected virtual void ParseMissingRequestItems(ref List<eFoodItemId> missingRequestItems)
    {
    }

    /// <summary>
    /// Bound to the drop zone's verification event; the answer goes back through the callback and
    /// is true if the appliance or its state accepts the item.
    /// </summary>
    private void IsValidItem(DraggableItem draggableItem, Action<bool> acceptance)
    {
        if (acceptance != null)
        {
            bool isValid = IsValidItem(draggableItem);
            if (CurrentApplianceState != null)
            {
                isValid |= CurrentApplianceState.IsValidItem(draggableItem);
            }
            acceptance(isValid);
        }
    }

    /// <summary>
    /// The state reacts to the hover before the appliance's own hook.
    /// </summary>
    private void OnItemHovering(DraggableItem draggedItem, bool isHovering)
    {
        if (CurrentApplianceState != null)
        {
            CurrentApplianceState.HandleItemHover(draggedItem, isHovering);
        }

        HandleItemHover(draggedItem, isHovering);
    }

    /// <summary>
    /// Compound assignment evaluates its right side every time, so the state and the appliance both
    /// receive the drop. The item's OnDragEnd is called only if neither handled it.
    /// </summary>
    private void OnItemDropped(DraggableItem draggedItem)
    {
        bool isHandled = false;

        if (CurrentApplianceState != null)
        {
            isHandled |= CurrentApplianceState.HandleItemDrop(draggedItem);
        }

        isHandled |= HandleItemDrop(draggedItem);

        if (!isHandled)
        {
            draggedItem.OnDragEnd();
        }
    }

    private void OnItemDroppedFail(DraggableItem draggedItem)
    {
        // Uses Unity's object-to-bool test rather than an explicit null comparison.
        if (CurrentApplianceState)
        {
            CurrentApplianceState.HandleItemDropFail(draggedItem);
        }
    }

    /// <summary>
    /// Uses the same combined check as drop verification; an item that is not a DraggableItem
    /// reaches the checks as null.
    /// </summary>
    public virtual void PlayDropZoneHint(TouchableItem item)
    {
        bool isValidItem = IsValidItem(item as DraggableItem);
        if (CurrentApplianceState != null)
        {
            isValidItem |= CurrentApplianceState.IsValidItem(item as DraggableItem);
        }

        if (isValidItem)
        {
            m_DropZone.ToggleOutlineVisibility(true);
        }
    }

    /// <summary>
    /// Hides the outline whatever item is passed.
    /// </summary>
    public virtual void StopDropZoneHint(TouchableItem item)
    {
        m_DropZone.ToggleOutlineVisibility(false);
    }

    public virtual bool PlayReminderHint()
    {
        // Scans active requests for this treat type and stops at the first with missing items. If
        // none has any, the last matching request is passed on with its list; if nothing matches,
        // the request stays null and the hint returns false.
        if (CurrentState is ApplianceAddIngredientsState || CurrentState is ApplianceAddContainerState)
        {
            if (SingletonComponent<HintManager>.Instance.ActiveRequests != null)
            {
                Request foundRequest = null;
                List<eFoodItemId> missingRequestList = null;

                for (int i = 0; i < SingletonComponent<HintManager>.Instance.ActiveRequests.Count; i++)
                {
                    if (SingletonComponent<HintManager>.Instance.ActiveRequests[i].TreatType == m_TreatType)
                    {
                        foundRequest = SingletonComponent<HintManager>.Instance.ActiveRequests[i];
                        missingRequestList = foundRequest.GetMissingRequests(m_TreatType, m_AddedIngredients);

                        if (missingRequestList != null && missingRequestList.Count > 0)
                        {
                            break;
                        }
                    }
                }

                return PlayHintForMissingRequestItems(foundRequest, missingRequestList);
            }
        }

        // While waiting for input, the reminder is the state's dispensing hint instead.
        if (CurrentState is ApplianceWaitForInputState)
        {
            return (CurrentState as ApplianceWaitForInputState).PlayDispensingHint();
        }

        return false;
    }

    /// <summary>
    /// The base has nothing to stop; reminders are shown through HintManager.
    /// </summary>
    public virtual void StopReminderHint()
    {
    }
}
