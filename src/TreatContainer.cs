/*
 * Manages a treat that is assembled by dropping food items onto its child drop zone. The drop
 * zone's verification, drop and drop-fail events are wired up in Awake. They route into
 * GetValidSlot, AddItem and PlayReminderHint. AddItem enforces the flavour and topping limits,
 * rejects excluded fruit slices, places the item in its slot and records its id and colour ramp.
 * The first item added on a prep station fires OnTreatMetMinimumRequirements. Hints either follow
 * the first active request with missing items or pick a random open slot.
 */
using System.Collections.Generic;
using System.Linq;
using TelraTia;
using TelraTia.Extensions;
using TelraTia.Utilities;
using UnityEngine;

[RequireComponent(typeof(DropZone))]
//Represents a DropZone that forms a complete food item using FoodItem and FoodItemSlots
//These contains checks for what food items are allowed to be placed in specific slots on the container
//This contains additional rules for attaching a topping and a flavour to specific containers.
public class TreatContainer : FoodItem
{
    /// <summary>
    /// Stored as a string for serialization; the TreatType property converts it both ways through
    /// eTreatType's implicit operators.
    /// </summary>
    [HeaderAttribute("Container Specs")]
    [SerializeField][TypeSafeEnumAttribute(typeof(eTreatType))]
    protected string m_TreatType;

    /// <summary>
    /// While true, the DropZoneActive setter forces the drop zone inactive whatever value is
    /// assigned.
    /// </summary>
    [SerializeField]
    protected bool m_IsDropZoneLockedByAppliance = false;

    /// <summary>
    /// Found among the children in Awake, so DropZoneActive and the event handlers depend on Awake
    /// having run.
    /// </summary>
    protected DropZone m_FoodItemDropZone;

    /// <summary>
    /// After each flavour is added, m_CurrentNumFlavours reaching this count clears
    /// m_CanAddFlavour.
    /// </summary>
    [SerializeField]
    protected int m_NumFlavoursAllowed;
    [SerializeField]
    protected int m_NumToppingsAllowed = 1;

    protected int m_CurrentNumFlavours;
    /// <summary>
    /// Set by Disable; while true, GetValidFoodItem returns null, so every drop is refused.
    /// </summary>
    protected bool m_DisableTreat;

    [SerializeField]
    private bool m_IsEdible;

    [SerializeField][HeaderAttribute("Eating")]
    private Vector3 m_FrontScale;
    [SerializeField]
    private Vector3 m_MiddleScale;
    [SerializeField]
    private Vector3 m_BackScale;

    /// <summary>
    /// Ids of accepted toppings, used to reject duplicates and to keep hints from suggesting a
    /// topping already present.
    /// </summary>
    protected List<eFoodItemId> m_CurrentToppingIds = new List<eFoodItemId>();

    /// <summary>
    /// Every accepted id in order of addition; exposed live through FoodItems and read by the
    /// requirement check and the request hints.
    /// </summary>
    protected List<eFoodItemId> m_FoodItems = new List<eFoodItemId>();

    private bool m_IsOnPrepStation;

    /// <summary>
    /// AddItem clears these flags once the flavour or topping limit is reached; GetValidSlot then
    /// returns no slot for that type.
    /// </summary>
    protected bool m_CanAddFlavour = true;
    protected bool m_CanAddTopping = true;

    [SerializeField][HeaderAttribute("Request Bubble")]
    private float m_RequestBubbleScaleFactor = 1;

    /// <summary>
    /// Returned through the BoundEdgesBuffer override.
    /// </summary>
    private static readonly Vector4 TREAT_CONTAINER_COLLIDER_BUFFER = new Vector4(0, 0, 40, 0);

    /// <summary>
    /// Fruit slice ids that CanAddFruitSliceTopping refuses; read through the virtual
    /// FruitToppingExclusions so subclasses can substitute their own set.
    /// </summary>
    private static readonly List<eFoodItemId> FRUIT_TOPPING_EXCLUSIONS
        = new List<eFoodItemId>()
        {
            eFoodItemId.APPLE_SLICES,
            eFoodItemId.BANANA_SLICES,
            eFoodItemId.WATERMELON_SLICES
        };
    /// <summary>
    /// Ids never suggested by a hint, added on top of FruitToppingExclusions in
    /// IsExcludedHintFoodItem and PlayReminderHint.
    /// </summary>
    private static readonly List<eFoodItemId> HINT_EXCLUSIONS
        = new List<eFoodItemId>()
        {
            eFoodItemId.APPLE_SLICES,
            eFoodItemId.BANANA_SLICES,
            eFoodItemId.WATERMELON_SLICES
        };

    /// <summary>
    /// Collects the ColourRamp of each added item that has one, in order of addition.
    /// </summary>
    private List<Texture> m_EatingRamps = new List<Texture>();

    #region Properties
    public bool DropZoneActive
    {
        get { return m_FoodItemDropZone.IsActive; }
        set
        {
            // For example, assigning true while the lock is set leaves the zone inactive.
            m_FoodItemDropZone.IsActive = value && !m_IsDropZoneLockedByAppliance;
        }
    }

    public bool IsDropZoneLockedByAppliance
    {
        get { return m_IsDropZoneLockedByAppliance; }
        set { m_IsDropZoneLockedByAppliance = value; }
    }

    public eTreatType TreatType
    {
        get { return m_TreatType; }
        set { m_TreatType = value; }
    }

    public List<eFoodItemId> FoodItems
    {
        // Returns the live list, so callers see later additions and can alter the container's
        // record.
        get { return m_FoodItems; }
    }

    public List<Texture> EatingRamps
    {
        get { return m_EatingRamps; }
    }

    public float RequestBubbleScaleFactor { get { return m_RequestBubbleScaleFactor; } }
    #region Overrides
    protected override Vector4 BoundEdgesBuffer
    {
        get { return TREAT_CONTAINER_COLLIDER_BUFFER; }
    }

    #endregion

    #region Eating

    public bool IsEdible { get { return m_IsEdible; } }

    public GameObject DraggedVisual
    {
        get { return m_DraggedVisual; }
    }

    public Vector3 FrontScale { get { return m_FrontScale; } }

    public Vector3 MiddleScale { get { return m_MiddleScale; } }

    public Vector3 BackScale { get { return m_BackScale; } }
    #endregion

    #endregion

    public int NumToppingsAllowed
    {
        get { return m_NumToppingsAllowed; }
        set { m_NumToppingsAllowed = value; }
    }

    public bool IsOnPrepStation
    {
        get { return m_IsOnPrepStation; }
        set { m_IsOnPrepStation = value; }
    }


    public virtual IList<eFoodItemId> FruitToppingExclusions
    {
        // Wrapped read-only so callers cannot change the shared static list.
        get { return FRUIT_TOPPING_EXCLUSIONS.AsReadOnly(); }
    }

    /// <summary>
    /// The drop zone starts inactive, so nothing can be dropped until DropZoneActive is set to
    /// true.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_FoodItemDropZone = GetComponentInChildren<DropZone>();
        m_FoodItemDropZone.OnDropZoneVerification += OnItemVerifyDropAcceptance;
        m_FoodItemDropZone.OnItemDropped += OnItemDropped;
        m_FoodItemDropZone.OnItemDroppedFail += OnItemDropFail;
        m_FoodItemDropZone.IsActive = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Guards against Awake having found no drop zone.
        if (m_FoodItemDropZone != null)
        {
            m_FoodItemDropZone.OnDropZoneVerification -= OnItemVerifyDropAcceptance;
            m_FoodItemDropZone.OnItemDropped -= OnItemDropped;
        }
    }

    public override eFoodItemType GetFoodItemType()
    {
        return eFoodItemType.TREAT;
    }

    //Since slices and sauces in one slot might match more than one hint ids, the ids of the said can be parsed down into TAKE THH, CHOCO, BANANA, CITRUS, etc.
    public List<eFoodItemId> ParseFoodItemIds(List<eFoodItemId> itemIds)
    {
        List<eFoodItemId> parsedIds = new List<eFoodItemId>();
        if (itemIds != null)
        {
            for (int i = 0; i < itemIds.Count; i++)
            {
                parsedIds.AddRange(ParseFoodItemIds(itemIds[i]));
            }
        }

        return parsedIds;
    }

    //Since slices and sauces in one slot might match more than one hint ids, the ids of the said can be parsed down into TAKE THH, CHOCO, BANANA, CITRUS, etc.
    public virtual List<eFoodItemId> ParseFoodItemIds(eFoodItemId itemId)
    {
        List<eFoodItemId> parsedIds = new List<eFoodItemId>();
        parsedIds.Add(itemId);
        return parsedIds;
    }

    //This loads up the entire treat based on a query. 
    public virtual bool AddItems(List<FoodItem> foodItems)
    {
        bool successful = true;
        for (int i = 0; i < foodItems.Count; i++)
        {
            successful &= AddItem(foodItems[i]);
        }
        return successful;
    }

    //This adds a food item to the container
    //It checks whether the food item the player is trying to drop is meant to be dropped in this container.
    //It checks what slot the food item should be dropped on
    //If a slot is also kitty cornered or use to be kitty cornered, the corresponding slots of the food item that is added will also be blocked
    public virtual bool AddItem(FoodItem foodItem)
    {
        // The slot is chosen by the item's food type; a null slot makes the two-argument overload
        // return false.
        return AddItem(GetValidSlot(foodItem), foodItem);
    }

    /// <summary>
    /// Returns false for a null slot or item. A topping's id is recorded before placement, so the
    /// duplicate and limit checks in CanAddTopping see it on later calls.
    /// </summary>
    public bool AddItem(FoodItemSlot slot, FoodItem foodItem)
    {
        if (slot != null && foodItem != null)
        {
            if (foodItem.GetFoodItemType() == eFoodItemType.TOPPING)
            {
                if (CanAddTopping(foodItem.FoodItemId))
                {
                    m_CurrentToppingIds.Add(foodItem.FoodItemId);
                }
                else
                {
                    // Rejected toppings trigger the reminder hint directly.
                    OnItemDropFail(foodItem);
                    return false;
                }
            }

            if (foodItem.GetFoodItemType() == eFoodItemType.FRUIT_SLICE
                && !CanAddFruitSliceTopping(foodItem.FoodItemId))
            {
                OnItemDropFail(foodItem);
                return false;
            }

            // The placed visual is chosen before slotting so the slot receives the item already
            // configured for this treat type and owner.
            foodItem.ChoosePlacedVisual(TreatType, slot.OwnerType);
            slot.SlotItem(foodItem);

            // Blocks sibling slots of the new item for this treat type.
            BlockSlotsOnAddItem(foodItem);

            slot.Item.ShowPlacedVisual();
            slot.Item.IsDraggable = false;

            if (slot.AcceptedType == eFoodItemType.FLAVOUR)
            {
                // For example, with two flavours allowed, the second flavour makes the count 2,
                // and later flavour drops find no slot.
                m_CurrentNumFlavours++;
                if (m_CurrentNumFlavours >= m_NumFlavoursAllowed)
                {
                    m_CanAddFlavour = false;
                }
            }

            if (slot.AcceptedType == eFoodItemType.TOPPING && m_CurrentToppingIds.Count >= m_NumToppingsAllowed)
            {
                m_CanAddTopping = false;
            }


            // The collider is resized after the new visual is placed, so the bounds include it.
            ResizeCollider();

            m_FoodItems.Add(foodItem.FoodItemId);

            // Count equals 1 only on the first addition, so the event fires at most once per treat
            // and only while it is on a prep station.
            if (m_IsOnPrepStation
                && m_FoodItems.Count == 1)
            {
                GameEvents.Fire(GameEvent.OnTreatMetMinimumRequirements, this, this);
            }

            if (foodItem.ColourRamp != null)
            {
                m_EatingRamps.Add(foodItem.ColourRamp);
            }

            return true;
        }
        return false;
    }

    public virtual bool HasValidSlot(eFoodItemType foodType)
    {
        // Delegates to GetValidSlot, so it respects the flavour and topping flags and requires an
        // empty slot.
        return GetValidSlot(foodType) != null;
    }

    public virtual bool IsExcludedHintFoodItem(eFoodItemId foodItemId)
    {
        return FruitToppingExclusions.Contains(foodItemId)
             || HINT_EXCLUSIONS.Contains(foodItemId);
    }

    public bool AreAllMinimumRequirementsMet()
    {
        // Copied so the removals below do not alter the static table.
        List<eFoodItemType> requiredFoodItemTypes = new List<eFoodItemType>(eTreatType.TREAT_TYPE_NECESSARY_FOOD_TYPES[m_TreatType]);

        for (int i = 0; i < m_FoodItems.Count; i++)
        {
            // Each matching item consumes one required entry. A SOFT treat needs two FLAVOUR
            // entries: one flavour leaves one entry and gives false, a second gives true.
            eFoodItemType foodType = eFoodItemId.GET_TYPE[m_FoodItems[i]];
            if (requiredFoodItemTypes.Contains(foodType))
            {
                requiredFoodItemTypes.Remove(foodType);
                if (requiredFoodItemTypes.Count == 0)
                {
                    return true;
                }
            }
        }

        return requiredFoodItemTypes.Count == 0;
    }

    //Right now this just turns off indicators.
    public void TurnOffChildSlots()
    {
        for (int i = 0; i < m_ChildSlots.Count; i++)
        {
            for (int j = 0; j < m_ChildSlots[i].m_FoodItemSlots.Count; j++)
            {
                m_ChildSlots[i].m_FoodItemSlots[j].Anchor.gameObject.SetActive(false);
            }
        }
    }

    public override void Enable()
    {
        base.Enable();
        m_DisableTreat = false;
    }

    public override void Disable()
    {
        base.Disable();
        m_DisableTreat = true;
    }

    protected override float GetBoundingWidth(Bounds rendererBounds)
    {
        // Keeps the width symmetric about the transform. For example, min.x three units left and
        // max.x five units right of the position gives 5 * 2 = 10.
        return Mathf.Max(Mathf.Abs(rendererBounds.min.x - transform.position.x),
            Mathf.Abs(rendererBounds.max.x - transform.position.x)) * 2;
    }

    protected override Vector3 GetBoundingOffset(Bounds rendererBounds,
        Bounds boundingLimits,
        Vector3 lossyScale)
    {
        // Only the vertical center difference is used, scaled by the ratio of the passed
        // lossyScale.y to this transform's. A difference of 2 with ratio 4/2 gives an offset of 1.
        return new Vector3(0, (boundingLimits.center.y - rendererBounds.center.y)
            / ((lossyScale.y) / transform.lossyScale.y), 0);
    }

    protected override void SnapBackToInitialPosition()
    {
        // With no parent slot anchor to return to, the container is destroyed instead of snapped
        // back.
        if (m_ParentSlot != null && m_ParentSlot.Anchor != null)
        {
            base.SnapBackToInitialPosition();
        }
        else
        {
            DestroyItem();
        }
    }

    protected void OnItemVerifyDropAcceptance(DraggableItem item, System.Action<bool> acceptance)
    {
        // Answers the drop zone with whether a free slot exists for the item; a null callback is
        // ignored.
        if (acceptance != null)
        {
            acceptance(GetValidSlot(item) != null);
        }
    }

    //drops a specific type of food on a specific slot
    protected virtual void OnItemDropped(DraggableItem item)
    {
        // GetValidFoodItem gives null for non-food items or a disabled treat, and AddItem then
        // returns false.
        if (AddItem(GetValidFoodItem(item)))
        {
            FoodItem food = item as FoodItem;
            if(food != null)
            {
                food.PlayParticles();
            }

            PlayDropSFX(food);
        }
        else
        {
            // On failure the item runs OnDragEnd.
            item.OnDragEnd();
        }
    }

    protected virtual void OnItemDropFail(DraggableItem item)
    {
        // A failed drop shows a reminder hint instead of silently rejecting the item.
        PlayReminderHint();
    }
    #region Helpers

#region Add Food Items
    protected FoodItemSlot GetValidSlot(FoodItem foodItem)
    {
        if (foodItem != null)
        {
            return GetValidSlot(foodItem.GetFoodItemType());
        }

        return null;
    }

    protected virtual FoodItemSlot GetValidSlot(eFoodItemType foodItemType)
    {
        FoodItemSlot result = null;

        // Only flavours and toppings are gated by the count flags; every other type is looked up
        // directly.
        bool multipleFlavourSlot = foodItemType == eFoodItemType.FLAVOUR || foodItemType == eFoodItemType.TOPPING;

        // For every type that has already been added, we block
        if (!multipleFlavourSlot ||
            ((foodItemType == eFoodItemType.FLAVOUR && m_CanAddFlavour)
              || (foodItemType == eFoodItemType.TOPPING && m_CanAddTopping)))
        {
            result = GetSlotForType(TreatType, foodItemType);

            // An occupied slot counts as unavailable; for example, a second sauce is refused if
            // the sauce slot already holds one.
            if (result != null && result.Item == null)
            {
                return result;
            }
        }
        return null;
    }

    protected virtual void BlockSlotsOnAddItem(FoodItem addedItem)
    {
        // Virtual so subclasses can change which slots an addition blocks.
        addedItem.BlockSiblingSlots(TreatType);
    }

    FoodItem GetValidFoodItem(DraggableItem item)
    {
        // Only FoodItem instances are accepted, and only while the treat is not disabled.
        if (item is FoodItem && !m_DisableTreat)
        {
            return item as FoodItem;
        }

        return null;
    }

    FoodItemSlot GetValidSlot(DraggableItem item)
    {
        if (item != null)
        {
            FoodItem foodItem = GetValidFoodItem(item);

            if (foodItem != null)
            {
                return GetValidSlot(foodItem);
            }
        }

        return null;
    }

    void PlayDropSFX(FoodItem food)
    {
        if (food != null)
        {
            // Chooses the sound by food type. A flavour on a SOFT treat matches no branch and
            // plays nothing, as do types not listed.
            var type = eFoodItemId.GET_TYPE[food.FoodItemId];

            if (type == eFoodItemType.FLAVOUR && m_TreatType != eTreatType.SOFT)
            {
                AudioManager.Instance.PlaySFX(@"SSCICI_IG_ItemToItem");
            }
            else if (type == eFoodItemType.FRUIT_SLICE || type == eFoodItemType.TOPPING)
            {
                AudioManager.Instance.PlaySFX(@"SSCICI_IG_ToppingOn");
            }
            else if(type == eFoodItemType.SAUCE)
            {
                // Sauces in WHIPPED_SAUCES_LIST get the cream sound; other sauces get the generic
                // sauce sound.
                if(eFoodItemId.WHIPPED_SAUCES_LIST.Contains(food.FoodItemId))
                {
                    AudioManager.Instance.PlaySFX(@"SSCICI_IG_Cream");
                }
                else
                {
                    AudioManager.Instance.PlaySFX(@"SSCICI_IG_SauceOn");
                }
                
            }
        }
    }

    bool CanAddTopping(eFoodItemId foodItemId)
    {
        // With one topping allowed and one already added, this returns false before the duplicate
        // scan.
        if (m_CurrentToppingIds.Count >= m_NumToppingsAllowed)
        {
            return false;
        }
        for (int i = 0; i < m_CurrentToppingIds.Count; i++)
        {
            if (m_CurrentToppingIds[i] == foodItemId)
            {
                return false;
            }
        }

        return true;
    }

    bool CanAddFruitSliceTopping(eFoodItemId foodItemId)
    {
        // Goes through the virtual property so subclass exclusions apply.
        return !FruitToppingExclusions.Contains(foodItemId);
    }

    #endregion add food items

    #endregion

    public override bool PlayReminderHint()
    {
        // Hints show only while the drop zone is active; every path that shows nothing returns
        // false.
        if (DropZoneActive)
        {
            if (SingletonComponent<HintManager>.Instance.IsRespectingRequests)
            {
                if (SingletonComponent<HintManager>.Instance.ActiveRequests == null)
                {
                    return false;
                }

                Request incompleteRequestToHint = null;
                List<eFoodItemId> incompleteFoodItemsToHint = null;
                // Stops at the first request with missing items. If none has any, the last request
                // and its result remain, and the slot search below finds no match.
                for (int i = 0; i < SingletonComponent<HintManager>.Instance.ActiveRequests.Count; i++)
                {
                    incompleteRequestToHint = SingletonComponent<HintManager>.Instance.ActiveRequests[i];
                    incompleteFoodItemsToHint = incompleteRequestToHint.GetMissingRequests(TreatType, m_FoodItems);
                    if (incompleteFoodItemsToHint != null && incompleteFoodItemsToHint.Count > 0)
                    {
                        break;
                    }
                }

                if (incompleteRequestToHint != null
                    && incompleteFoodItemsToHint != null)
                {
                    // Slots come from the request's treat type, and the first slot whose accepted
                    // type matches a missing item's type gets the hint.
                    List<FoodItemSlot> availableSlots = GetAllAvailableSlots(incompleteRequestToHint.TreatType);

                    for (int i = 0; i < availableSlots.Count; i++)
                    {
                        // Ids with no GET_TYPE entry are skipped rather than looked up.
                        int incompleteFoodIndex = incompleteFoodItemsToHint.FindIndex(x => eFoodItemId.GET_TYPE.ContainsKey(x)
                            && eFoodItemId.GET_TYPE[x] == availableSlots[i].AcceptedType);
                        if (incompleteFoodIndex >= 0)
                        {
                            return SingletonComponent<HintManager>.Instance.ShowReminderForSlot(availableSlots[i], incompleteFoodItemsToHint[incompleteFoodIndex]);
                        }
                    }
                }
            }
            else
            {
                List<FoodItemSlot> allAvailableSlots = GetAllAvailableSlots(TreatType);
                //Filter
                allAvailableSlots.RemoveAll(x => GetValidSlot(x.AcceptedType) == null);
                if (allAvailableSlots.Count > 0)
                {
                    // Keeps the hint from suggesting a topping already added or any excluded fruit
                    // slice.
                    List<eFoodItemId> hintExclusions = new List<eFoodItemId>();
                    hintExclusions.AddRange(m_CurrentToppingIds);
                    hintExclusions.AddRange(FruitToppingExclusions);
                    hintExclusions.AddRange(HINT_EXCLUSIONS);

                    // The integer Random.Range excludes its upper bound, so the index is always
                    // within the list.
                    int availableSlotIndex = Random.Range(0, allAvailableSlots.Count);
                    return SingletonComponent<HintManager>.Instance.ShowReminderForSlot(allAvailableSlots[availableSlotIndex], allAvailableSlots[availableSlotIndex].AcceptedType, hintExclusions);
                }
            }
            
        }
        return false;
    }
}
