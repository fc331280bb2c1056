using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;
using TelraTia.Patterns.Pooling;
using TruckLayoutBuilder;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// CreativityLabContext is used in the GameScene scene to run the logic
/// for the Creativity Lab in the upgraded truck.
/// </summary>
public class CreativityLabContext : Context
{
    #region Constants

    /// <summary>
    /// The first creativity lab visit save key.
    /// </summary>
    private const string IS_FIRST_CREATIVITY_LAB_VISIT_KEY = "IsFirstCreativityLabVisit";
    /// <summary>
    /// The creative counter save key.
    /// </summary>
    private const string CREATIVE_COUNTER_SAVE_KEY = "CreativeCounter";
    /// <summary>
    /// The item builder path.
    /// </summary>
    private const string ITEM_BUILDER_PATH = "Prefabs/CreativityLab/CreativityLabItemBuilder";
    /// <summary>
    /// The anchor name format.
    /// </summary>
    private const string ANCHOR_NAME_FORMAT = "Attach_{0}{1}";
    /// <summary>
    /// The fruit slice anchor name.
    /// </summary>
    private const string FRUIT_SLICES_NAME = "FruitSlice";
    /// <summary>
    /// The ice cream anchor name.
    /// </summary>
    private const string ICE_CREAM_ANCHOR_NAME = "Flavour";
    /// <summary>
    /// The sauces anchor name.
    /// </summary>
    private const string SAUCES_ANCHOR_NAME = "Sauce";
    /// <summary>
    /// The toppings anchor name.
    /// </summary>
    private const string TOPPINGS_ANCHOR_NAME = "Topping";
    /// <summary>
    /// The shelf left anchor name.
    /// </summary>
    private const string SHELF_LEFT_ANCHOR_NAME = "Item_ShelfLeft";
    /// <summary>
    /// The shelf right anchor name.
    /// </summary>
    private const string SHELF_RIGHT_ANCHOR_NAME = "Item_ShelfRight";
    /// <summary>
    /// The starter appliance anchor name.
    /// </summary>
    private const string STARTER_APPLIANCE_ANCHOR_NAME = "Appliance_Starter";
    /// <summary>
    /// The upgraded appliance anchor name.
    /// </summary>
    private const string UPGRADED_APPLIANCE_ANCHOR_NAME = "Appliance_Upgraded";
    /// <summary>
    /// The starter appliance path format.
    /// </summary>
    private const string STARTER_APPLIANCE_PATH_FORMAT = "Prefabs/GameScene/{0}/{0}_Appliance_Starter";
    /// <summary>
    /// The upgraded appliance path format.
    /// </summary>
    private const string UPGRADED_APPLIANCE_PATH_FORMAT = "Prefabs/GameScene/{0}/{0}_Appliance_Upgraded";
    /// <summary>
    /// The shelf left path format.
    /// </summary>
    private const string SHELF_LEFT_PATH_FORMAT = "Prefabs/GameScene/{0}/Custom/Item_ShelfLeft";
    /// <summary>
    /// The shelf right path format.
    /// </summary>
    private const string SHELF_RIGHT_PATH_FORMAT = "Prefabs/GameScene/{0}/Custom/Item_ShelfRight{1}";
    /// <summary>
    /// The appliance shadow name.
    /// </summary>
    private const string APPLIANCE_SHADOW_NAME = "ApplianceShadow";
    /// <summary>
    /// The max number of right shelves.
    /// </summary>
    private const int MAX_NUMBER_OF_RIGHT_SHELVES = 3;
    /// <summary>
    /// The Creativity lab number of topping slots.
    /// </summary>
    private const int CREATIVITY_LAB_NUMBER_TOPPINGS = 4;
    /// <summary>
    /// The default appliance.
    /// </summary>
    private static readonly string DEFAULT_APPLIANCE;
    /// <summary>
    /// The default flavours.
    /// </summary>
    private static readonly List<string> DEFAULT_FLAVOURS;
    /// <summary>
    /// The default toppings.
    /// </summary>
    private static readonly List<string> DEFAULT_TOPPINGS;
    /// <summary>
    /// The default sauces.
    /// </summary>
    private static readonly List<string> DEFAULT_SAUCES;
    /// <summary>
    /// The particle y offset.
    /// </summary>
    private const float PARTICLE_Y_OFFSET = 50;
    /// <summary>
    /// The particle depth.
    /// </summary>
    private const float PARTICLE_DEPTH = -60;

    #endregion

    /// <summary>
    /// The context on complete.
    /// </summary>
    private Action m_OnContextComplete;

    /// <summary>
    /// The next button.
    /// </summary>
    [SerializeField]
    [Header("Items")]
    private CreativityLabNextButton m_NextButton;
    /// <summary>
    /// The anchor search transform.
    /// </summary>
    [SerializeField]
    private Transform m_AnchorSearchTransform;
    /// <summary>
    /// The touch blocker.
    /// </summary>
    [SerializeField]
    private TouchBlocker m_TouchBlocker;
    /// <summary>
    /// The store launcher.
    /// </summary>
    [SerializeField]
    private StoreLauncher m_StoreLauncher;
    /// <summary>
    /// The add object puff pool.
    /// </summary>
    [SerializeField]
    [Header("VFX")]
    private TelraTia.Patterns.Pooling.GameObjectPool m_AddObjectPuffPool;

    /// <summary>
    /// The item builder.
    /// </summary>
    private CreativityLabItemBuilder m_ItemBuilder;
    /// <summary>
    /// The selected appliance.
    /// </summary>
    private eTreatType m_SelectedAppliance = eTreatType.NONE;
    /// <summary>
    /// The selected flavours.
    /// </summary>
    private List<string> m_SelectedFlavours = new List<string>();
    /// <summary>
    /// The selected toppings.
    /// </summary>
    private List<string> m_SelectedToppings = new List<string>();
    /// <summary>
    /// The selected sauces.
    /// </summary>
    private List<string> m_SelectedSauces = new List<string>();
    /// <summary>
    /// The shared materials.
    /// </summary>
    private List<Material> m_SharedMaterials = new List<Material>();
    /// <summary>
    /// The appliance is upgraded.
    /// </summary>
    private bool m_ApplianceIsUpgraded;
    /// <summary>
    /// The appliance shadow.
    /// </summary>
    private AlriLix m_ApplianceShadow;
    /// <summary>
    /// The new items to reveal.
    /// </summary>
    private static List<string> m_NewItemsToReveal;
    /// <summary>
    /// The locked packs.
    /// </summary>
    private static List<string> m_LockedPacks;
    /// <summary>
    /// If is first visit.
    /// </summary>
    private static bool m_IsFirstVisit;

    /// <summary>
    /// Gets the next button.
    /// </summary>
    /// <value>The next button.</value>
    public CreativityLabNextButton NextButton
    {
        get
        {
            return m_NextButton;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is upgraded.
    /// </summary>
    /// <value><c>true</c> if this instance is upgraded; otherwise, <c>false</c>.</value>
    public bool ApplianceIsUpgraded
    {
        get
        {
            return m_ApplianceIsUpgraded;
        }
    }

    /// <summary>
    /// Gets the appliance item id.
    /// </summary>
    /// <value>The appliance item id.</value>
    public eTreatType SelectedAppliance
    {
        get
        {
            return m_SelectedAppliance;
        }
    }

    /// <summary>
    /// Gets the selected flavours.
    /// </summary>
    /// <value>The selected flavours.</value>
    public List<string> SelectedFlavours
    {
        get
        {
            return m_SelectedFlavours;
        }
    }

    /// <summary>
    /// Gets the selected toppings.
    /// </summary>
    /// <value>The selected toppings.</value>
    public List<string> SelectedToppings
    {
        get
        {
            return m_SelectedToppings;
        }
    }

    /// <summary>
    /// Gets the selected sauces.
    /// </summary>
    /// <value>the selected sauces.</value>
    public List<string> SelectedSauces
    {
        get
        {
            return m_SelectedSauces;
        }
    }

    /// <summary>
    /// Gets the store launcher.
    /// </summary>
    /// <value>The store launcher.</value>
    public StoreLauncher ContextStoreLauncher
    {
        get
        {
            return m_StoreLauncher;
        }
    }

    /// <summary>
    /// Gets the shared materials.
    /// </summary>
    /// <value>The shared materials.</value>
    public List<Material> SharedMaterials
    {
        get
        {
            return m_SharedMaterials;
        }
    }

    /// <summary>
    /// Gets the new items to reveal.
    /// </summary>
    /// <value>The new items to reveal.</value>
    public static List<string> NewItemsToReveal
    {
        get
        {
            return m_NewItemsToReveal;
        }
    }

    /// <summary>
    /// Gets the locked packs.
    /// </summary>
    /// <value>The locked packs.</value>
    public static List<string> LockedPacks
    {
        get
        {
            return m_LockedPacks;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this is first visit.
    /// </summary>
    /// <value><c>true</c> if this is first visit; otherwise, <c>false</c>.</value>
    public static bool IsFirstVisit
    {
        get
        {
            return m_IsFirstVisit;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        HideNextButton();
        m_TouchBlocker.gameObject.SetActive(false);

        Transform applianceShadow = ItemBuilderHelper.FindTransformOfName(APPLIANCE_SHADOW_NAME, m_AnchorSearchTransform);
        if (applianceShadow != null)
        {
            m_ApplianceShadow = applianceShadow.GetComponent<AlriLix>();
        }

        // The flag defaults to true and is saved as false straight away. Only the first Awake
        // after a Reset sees true. The static keeps that value for IsFirstVisit afterwards.
        m_IsFirstVisit = SaveManager.Instance.Load(IS_FIRST_CREATIVITY_LAB_VISIT_KEY, true);
        if (m_IsFirstVisit)
        {
            SaveManager.Instance.Save(IS_FIRST_CREATIVITY_LAB_VISIT_KEY, false);
        }

        m_AddObjectPuffPool.TemporalFill(10, 0.1f);

        // Both calls run again in StartCounterSetup. The Contains checks and the revealed flag
        // keep the second run from adding duplicates.
        SetNewItemsToReveal();
        SetLockedPacks();
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        AchievementManager.Instance.ClearPacksToRevealInCreativityLab();
        // The static lists outlive this instance and are cleared here so they do not carry into
        // the next visit.
        m_NewItemsToReveal.Clear();
        m_LockedPacks.Clear();
    }

    #region Public Methods

    /// <summary>
    /// Starts the counter setup.
    /// </summary>
    /// <param name="onContextComplete">On context complete.</param>
    public void StartCounterSetup(Action onContextComplete)
    {
        // The callback runs once, from EndContext.
        m_OnContextComplete = onContextComplete;

        // The builder is reloaded on every setup because EndContext drops the reference.
        m_ItemBuilder = Resources.Load<CreativityLabItemBuilder>(ITEM_BUILDER_PATH);

        // Set the state to be an Appliance state
        SetCurrentState(eCreativityLabStateId.APPLIANCE_STATE);

        // Always clear the current counter
        ClearPrepArea();

        // Do all of the logic of checking if any items are unlocked and HEAVILY load rewards
        // about the new items unlocked AFTER the counter has cleared
        SetNewItemsToReveal();
        SetLockedPacks();

        // Once we are ready to setup, we should then enable and display the Touch blocker (it was disabled in the awake method)
        if (m_TouchBlocker != null)
        {
            m_TouchBlocker.gameObject.SetActive(true);
        }

        // Reminders stay stopped during setup, and EndContext restarts them.
        HintManager.Instance.StopReminderTimer();
    }

    /// <summary>
    /// Shows the next button.
    /// </summary>
    /// <param name="particleSystem">Particle system.</param>
    public void ShowNextButton(ParticleSystem particleSystem)
    {
        m_NextButton.Show(particleSystem);
    }

    /// <summary>
    /// Hides the next button.
    /// </summary>
    public void HideNextButton()
    {
        m_NextButton.Hide();
    }

    /// <summary>
    /// Ends the context.
    /// </summary>
    public void EndContext()
    {
        m_ItemBuilder = null;
        m_TouchBlocker.gameObject.SetActive(false);
        m_NewItemsToReveal.Clear();
        m_LockedPacks.Clear();
        // Hints cover only the dispensers that are currently placed under the search root.
        HintManager.Instance.SetAvailableDispensers(new List<Dispenser>(
            m_AnchorSearchTransform.GetComponentsInChildren<Dispenser>()));
        HintManager.Instance.StartReminderTimer();
        // The counter is saved before the event fires and before the callback runs.
        SaveCounter();

        GameEvents.Fire(GameEvent.OnCreativityLabCounterFull, this);

        Resources.UnloadUnusedAssets();
        GC.Collect();

        if (m_OnContextComplete != null)
        {
            m_OnContextComplete();
            // The callback is cleared after it runs, so a repeated EndContext does not call it
            // again.
            m_OnContextComplete = null;
        }
    }

    /// <summary>
    /// Gets the item infos of type.
    /// </summary>
    /// <returns>The item infos of type.</returns>
    /// <param name="itemType">Item type.</param>
    public TruckItemInfo[] GetItemInfosOfType(CreativityLabState.eItemType itemType)
    {
        TruckItemInfo[] infos = new TruckItemInfo[0];
        switch (itemType)
        {
            case CreativityLabState.eItemType.ICE_CREAM:
                infos = m_ItemBuilder.Flavours.ToArray();
                break;
            case CreativityLabState.eItemType.TOPPINGS:
                infos = m_ItemBuilder.Toppings.ToArray();
                break;
            case CreativityLabState.eItemType.SAUCES:
                // The sauce category covers sauces, juices and whipped cream, in that order. Fruit
                // slices and appliances get an empty array.
                List<TruckItemInfo> combinedList = new List<TruckItemInfo>();
                combinedList.AddRange(m_ItemBuilder.Sauces.ToArray());
                combinedList.AddRange(m_ItemBuilder.Juices.ToArray());
                combinedList.AddRange(m_ItemBuilder.WhippedCream.ToArray());
                infos = combinedList.ToArray();
                break;
        }

        return infos;
    }

    /// <summary>
    /// Places the item.
    /// </summary>
    /// <param name="item">Item.</param>
    public void PlaceItem(CreativityLabScrollerDataItem item)
    {
        if (m_ItemBuilder == null)
        {
            Debug.LogError("Builder is null.");
            return;
        }

        // The slot comes from the state. The state is notified only if PlaceItem reports success.
        int slotNumber = ((CreativityLabState)m_CurrentState).GetNextSlotNumber();

        PlaceItem(item, slotNumber);
    }

    /// <summary>
    /// Places the item.
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="slotNumber">Slot number.</param>
    public void PlaceItem(CreativityLabScrollerDataItem item, int slotNumber)
    {
        if (item == null)
        {
            Debug.LogError("Argument item is null.");
            return;
        }

        bool itemWasPlaced = PlaceItem(item.ItemInfo,
                                       item.ItemId,
                                       item.ItemType,
                                       slotNumber,
                                       true);
        if (itemWasPlaced)
        {
            ((CreativityLabState)m_CurrentState).OnItemPlaced(item, slotNumber);
            ((CreativityLabState)m_CurrentState).UpdateNextButton();
        }
    }

    /// <summary>
    /// Places the appliance.
    /// </summary>
    /// <param name="item">Item.</param>
    public void PlaceAppliance(ApplianceScrollDataItem item)
    {
        if (m_ItemBuilder == null)
        {
            Debug.LogError("Builder is null.");
            return;
        }

        if (item == null)
        {
            Debug.LogError("Argument item is null.");
            return;
        }

        // Clearing first also removes every item the state holds, so the appliance lands on an
        // empty counter. Appliances always use slot 1.
        ClearAppliance();
        PlaceAppliance(item.IsUpgraded, item.CharacterId, true);
        ((CreativityLabState)m_CurrentState).OnItemPlaced(item, 1);
        ((CreativityLabState)m_CurrentState).UpdateNextButton();
    }

    /// <summary>
    /// Removes the item.
    /// </summary>
    /// <param name="item">Item.</param>
    public void RemoveItem(CreativityLabScrollerDataItem item)
    {
        if (item == null)
        {
            Debug.LogError("Argument item is null.");
            return;
        }

        string anchorName = string.Empty;
        int slotNumber = 1;
        bool itemFound = false;
        Transform anchorTransform = null;
        Transform itemTransform = null;
        do
        {
            anchorTransform = null;
            switch (item.ItemType)
            {
                case CreativityLabState.eItemType.ICE_CREAM:
                    anchorName = GetNumberedAnchorName(ICE_CREAM_ANCHOR_NAME, slotNumber);
                    break;
                case CreativityLabState.eItemType.TOPPINGS:
                    anchorName = GetNumberedAnchorName(TOPPINGS_ANCHOR_NAME, slotNumber);
                    break;
                case CreativityLabState.eItemType.SAUCES:
                    anchorName = GetNumberedAnchorName(SAUCES_ANCHOR_NAME, slotNumber);
                    break;
            }

            anchorTransform = ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
            if (anchorTransform != null)
            {
                // Slots are searched from 01 upward for a child named after the item id.
                itemTransform = anchorTransform.Find(item.ItemId);
                if (itemTransform != null)
                {
                    itemFound = true;
                    Dispenser dispenser = itemTransform.GetComponent<Dispenser>();
                    if (dispenser != null)
                    {
                        RemoveSelection(dispenser.ItemToDispense.FoodItemId, item.ItemType);
                    }

                    ((CreativityLabState)m_CurrentState).OnItemRemoved(item.ItemId, slotNumber);
                    ((CreativityLabState)m_CurrentState).UpdateNextButton();

                    CleanupSharedMaterials(itemTransform);

                    // The shared materials are cleaned up first, while the item's renderers can
                    // still be collected.
                    MonoBehaviour.Destroy(itemTransform.gameObject);
                    AlriLix advertisingSprite = anchorTransform.GetComponentInChildren<AlriLix>(true);
                    if (advertisingSprite != null)
                    {
                        advertisingSprite.MeshRenderer.enabled = true;
                    }
                }
            }

            slotNumber++;
        }
        while (!itemFound);
    }

    /// <summary>
    /// Cleanups the shared materials.
    /// </summary>
    /// <param name="itemToDestroy">Item to destroy.</param>
    public void CleanupSharedMaterials(Transform itemToDestroy)
    {
        List<Renderer> renderersOnDestoryedItem = new List<Renderer>(itemToDestroy.GetComponentsInChildren<Renderer>(true));
        List<Material> materials = new List<Material>();
        for (int i = 0; i < renderersOnDestoryedItem.Count; i++)
        {
            // A shared material is a candidate only if the destroyed item uses it. It is listed
            // once even when several renderers share it.
            if (m_SharedMaterials.Contains(renderersOnDestoryedItem[i].sharedMaterial)
                && !materials.Contains(renderersOnDestoryedItem[i].sharedMaterial))
            {
                materials.Add(renderersOnDestoryedItem[i].sharedMaterial);
            }
        }

        // The destroyed item is still under the search root at this point, so its own renderers
        // are skipped. Any other renderer still using a candidate keeps that material registered.
        // For example, if the item uses M1 and M2 and another dispenser uses M2, only M1 is
        // removed.
        Renderer[] currentItemRenderers = m_AnchorSearchTransform.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < currentItemRenderers.Length; i++)
        {
            if (!renderersOnDestoryedItem.Contains(currentItemRenderers[i])
                && materials.Contains(currentItemRenderers[i].sharedMaterial))
            {
                materials.Remove(currentItemRenderers[i].sharedMaterial);
            }
        }

        for (int i = 0; i < materials.Count; i++)
        {
            m_SharedMaterials.Remove(materials[i]);
        }
    }

    /// <summary>
    /// Removes the appliance.
    /// </summary>
    /// <param name="item">Item.</param>
    public void RemoveAppliance(ApplianceScrollDataItem item)
    {
        ClearAppliance();
        ((CreativityLabState)m_CurrentState).UpdateNextButton();
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public static void Reset()
    {
        SaveManager.Instance.Remove(CREATIVE_COUNTER_SAVE_KEY);
        SaveManager.Instance.Remove(IS_FIRST_CREATIVITY_LAB_VISIT_KEY);

        SaveManager.Instance.Remove(ICE_CREAM_ANCHOR_NAME);
        SaveManager.Instance.Remove(SAUCES_ANCHOR_NAME);
        SaveManager.Instance.Remove(TOPPINGS_ANCHOR_NAME);
        SaveManager.Instance.Remove(STARTER_APPLIANCE_ANCHOR_NAME);
        SaveManager.Instance.Remove(UPGRADED_APPLIANCE_ANCHOR_NAME);
    }

    /// <summary>
    /// Loads the counter.
    /// </summary>
    public void LoadCounter()
    {
        if (m_ItemBuilder == null)
        {
            m_ItemBuilder = Resources.Load<CreativityLabItemBuilder>(ITEM_BUILDER_PATH);
        }

        LoadAppliance();
        LoadDispensers();
    }

    /// <summary>
    /// Refresh this instance.
    /// </summary>
    public void Refresh()
    {
        // The type check guards the cast when the current state is some other kind.
        if ((m_CurrentState != null) && (m_CurrentState is CreativityLabState))
        {
            ((CreativityLabState)m_CurrentState).Refresh();
        }
    }

    /// <summary>
    /// Reloads the dispensers.
    /// </summary>
    public void ReloadDispensers()
    {
        ClearAnchorOfType(CreativityLabState.eItemType.ICE_CREAM, false);
        ClearAnchorOfType(CreativityLabState.eItemType.TOPPINGS, false);
        ClearAnchorOfType(CreativityLabState.eItemType.SAUCES, false);
        ClearAnchorOfType(CreativityLabState.eItemType.FRUIT_SLICES, false);
        LoadDispensers(m_SelectedFlavours, m_SelectedToppings, m_SelectedSauces);

        if (m_SelectedAppliance == eTreatType.FRO_YO)
        {
            PlaceRaspberrysFruits();
            TurnOffSauceShadows();
        }
    }

    /// <summary>
    /// Gets the first available slot.
    /// </summary>
    /// <returns>The first available slot.</returns>
    /// <param name="itemType">Item type.</param>
    /// <param name="defaultValue">Default value.</param>
    public int GetFirstAvailableSlot(CreativityLabState.eItemType itemType, int defaultValue = 1)
    {
        if (itemType == CreativityLabState.eItemType.FRUIT_SLICES)
        {
            return 1;
        }

        switch (itemType)
        {
            case CreativityLabState.eItemType.ICE_CREAM:
                for (int i = 0; i < m_SelectedFlavours.Count; i++)
                {
                    // Returns the 1-based slot of the first NONE entry. [A, NONE, NONE, B] gives
                    // 2, and a list with no NONE entry gives defaultValue.
                    if (m_SelectedFlavours[i] == eFoodItemId.NONE)
                    {
                        return i + 1;
                    }
                }

                break;
            case CreativityLabState.eItemType.TOPPINGS:
                for (int i = 0; i < m_SelectedToppings.Count; i++)
                {
                    if (m_SelectedToppings[i] == eFoodItemId.NONE)
                    {
                        return i + 1;
                    }
                }

                break;
            case CreativityLabState.eItemType.SAUCES:
                for (int i = 0; i < m_SelectedSauces.Count; i++)
                {
                    if (m_SelectedSauces[i] == eFoodItemId.NONE)
                    {
                        return i + 1;
                    }
                }

                break;
            default:
                return defaultValue;
        }

        return defaultValue;
    }

    /// <summary>
    /// Finds the transform of name.
    /// </summary>
    /// <returns>The transform of name.</returns>
    /// <param name="anchorName">Anchor name.</param>
    public Transform FindTransformOfName(string anchorName)
    {
        // A null or empty name returns null without searching.
        if (string.IsNullOrEmpty(anchorName))
        {
            return null;
        }

        return ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Loads the appliance.
    /// </summary>
    private void LoadAppliance()
    {
        string cachedCounter = SaveManager.Instance.Load(CREATIVE_COUNTER_SAVE_KEY, string.Empty);
        if (!string.IsNullOrEmpty(cachedCounter))
        {
            Hashtable cachedCounterTable = BudgeJson.jsonDecode(cachedCounter) as Hashtable;
            if (cachedCounterTable != null)
            {
                eTreatType appliance = eTreatType.NONE;
                if (cachedCounterTable.ContainsKey(STARTER_APPLIANCE_ANCHOR_NAME))
                {
                    appliance = cachedCounterTable[STARTER_APPLIANCE_ANCHOR_NAME].ToString();
                    m_ApplianceIsUpgraded = false;
                }
                else if (cachedCounterTable.ContainsKey(UPGRADED_APPLIANCE_ANCHOR_NAME))
                {
                    appliance = cachedCounterTable[UPGRADED_APPLIANCE_ANCHOR_NAME].ToString();
                    m_ApplianceIsUpgraded = true;
                }

                if (appliance != eTreatType.NONE)
                {
                    eCharacterId characterId = null;
                    // The first character whose treat types include the saved appliance is used.
                    // If none matches, no appliance is placed.
                    foreach (KeyValuePair<eCharacterId, List<eTreatType>> character in eTreatType.CHARACTER_TREAT_TYPES)
                    {
                        if (character.Value.Contains(appliance))
                        {
                            characterId = character.Key;
                            break;
                        }
                    }

                    if ((characterId != null) && (appliance != eTreatType.NONE))
                    {
                        PlaceAppliance(m_ApplianceIsUpgraded, characterId, false);
                    }
                }
            }
        }
        else
        {
            // With no saved counter, the appliance falls back to DEFAULT_APPLIANCE (NONE) and
            // nothing is placed.
            m_SelectedAppliance = DEFAULT_APPLIANCE;
        }
    }

    /// <summary>
    /// Loads the dispensers.
    /// </summary>
    /// <param name="flavours">Flavours.</param>
    /// <param name="toppings">Toppings.</param>
    /// <param name="sauces">Sauces.</param>
    private void LoadDispensers(List<string> flavours = null, List<string> toppings = null, List<string> sauces = null)
    {
        // With nothing saved, only the selection lists are reset and nothing is placed. In that
        // case any lists passed in are ignored too.
        string cachedCounter = SaveManager.Instance.Load(CREATIVE_COUNTER_SAVE_KEY, string.Empty);
        if (!string.IsNullOrEmpty(cachedCounter))
        {
            Hashtable cachedCounterTable = BudgeJson.jsonDecode(cachedCounter) as Hashtable;
            if (cachedCounterTable != null)
            {
                List<string> itemsToLoad = null;
                int slotNumber = 1;

                // Lists passed in take priority over the save. Slot numbers follow list positions,
                // so an id with no matching item info leaves its numbered slot empty and later
                // items keep their anchors. Saved [A, NONE, C] puts A in 01 and C in 03.
                if (flavours != null)
                {
                    itemsToLoad = flavours;
                }
                else if (cachedCounterTable.ContainsKey(ICE_CREAM_ANCHOR_NAME))
                {
                    itemsToLoad = (cachedCounterTable[ICE_CREAM_ANCHOR_NAME] as ArrayList).ToList<string>();
                }

                if (itemsToLoad != null)
                {
                    for (int i = 0; i < itemsToLoad.Count; i++)
                    {
                        LoadTruckInfo(itemsToLoad[i], CreativityLabState.eItemType.ICE_CREAM, slotNumber, m_SelectedFlavours);
                        slotNumber++;
                    }
                }

                slotNumber = 1;

                if (toppings != null)
                {
                    itemsToLoad = toppings;
                }
                else if (cachedCounterTable.ContainsKey(TOPPINGS_ANCHOR_NAME))
                {
                    itemsToLoad = (cachedCounterTable[TOPPINGS_ANCHOR_NAME] as ArrayList).ToList<string>();
                }

                if (itemsToLoad != null)
                {
                    for (int i = 0; i < itemsToLoad.Count; i++)
                    {
                        LoadTruckInfo(itemsToLoad[i], CreativityLabState.eItemType.TOPPINGS, slotNumber, m_SelectedToppings);
                        slotNumber++;
                    }
                }

                slotNumber = 1;

                if (sauces != null)
                {
                    itemsToLoad = sauces;
                }
                else if (cachedCounterTable.ContainsKey(SAUCES_ANCHOR_NAME))
                {
                    itemsToLoad = (cachedCounterTable[SAUCES_ANCHOR_NAME] as ArrayList).ToList<string>();
                }

                if (itemsToLoad != null)
                {
                    for (int i = 0; i < itemsToLoad.Count; i++)
                    {
                        LoadTruckInfo(itemsToLoad[i], CreativityLabState.eItemType.SAUCES, slotNumber, m_SelectedSauces);
                        slotNumber++;
                    }
                }
            }
        }
        else
        {
            // The defaults are copied so that later slot edits never change the shared static
            // lists.
            m_SelectedFlavours = new List<string>(DEFAULT_FLAVOURS);
            m_SelectedToppings = new List<string>(DEFAULT_TOPPINGS);
            m_SelectedSauces = new List<string>(DEFAULT_SAUCES);
        }
    }

    /// <summary>
    /// Sets the new items to reveal.
    /// </summary>
    private void SetNewItemsToReveal()
    {
        // We will load the items to reaveal and the packs to show whenever we start this context, i.e.
        // when we acuqire a new Creativity Lab completion
        List<CrateRewardInfo> rewardInfos = AchievementManager.Instance.GetCrateRewards();
        for (int i = 0; i < rewardInfos.Count; i++)
        {
            if (rewardInfos[i].Achievement.IsCompleted && !rewardInfos[i].HasBeenRevealedInCreativityLab)
            {
                for (int j = 0; j < rewardInfos[i].RewardContent.Count; j++)
                {
                    if (!m_NewItemsToReveal.Contains(rewardInfos[i].RewardContent[j]))
                    {
                        m_NewItemsToReveal.Add(rewardInfos[i].RewardContent[j]);
                    }
                }

                // The reward is marked revealed so a later call in this session adds nothing more
                // from it.
                rewardInfos[i].HasBeenRevealedInCreativityLab = true;
            }
        }

        // The revealed flags changed above, so the manager is notified once after the loop.
        AchievementManager.Instance.OnRewardInfoUpdated();
    }

    /// <summary>
    /// Sets the locked packs.
    /// </summary>
    private void SetLockedPacks()
    {
        // Load the locked character packs in the counter
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            // Each character contributes its starter pack and its upgrade pack whenever the store
            // still has that pack locked.
            string characterItemName = GenericFunctions.GetStarterPackItemName(characterId);
            if (!m_LockedPacks.Contains(characterItemName)
                && GenericFunctions.IsItemLockedInStore(characterItemName))
            {
                m_LockedPacks.Add(characterItemName);
            }

            characterItemName = GenericFunctions.GetUpgradePackItemName(characterId);
            if (!m_LockedPacks.Contains(characterItemName)
                && GenericFunctions.IsItemLockedInStore(characterItemName))
            {
                m_LockedPacks.Add(characterItemName);
            }
        }

        // Load the locked second level packs in the counter
        for (int i = 0; i < AchievementManager.Instance.PacksToRevealInCreativityLab.Count; i++)
        {
            if (!m_LockedPacks.Contains(AchievementManager.Instance.PacksToRevealInCreativityLab[i]))
            {
                m_LockedPacks.Add(AchievementManager.Instance.PacksToRevealInCreativityLab[i]);
            }
        }

        // Make sure the uncovered packs don't re-appear immediately after
        AchievementManager.Instance.ClearPacksToRevealInCreativityLab();
    }

    /// <summary>
    /// Clears the counter.
    /// </summary>
    private void ClearCounter()
    {
        ClearPrepArea();
        ClearAnchorOfType(CreativityLabState.eItemType.ICE_CREAM);
        ClearAnchorOfType(CreativityLabState.eItemType.SAUCES);
        ClearAnchorOfType(CreativityLabState.eItemType.TOPPINGS);
        ClearAppliance();
    }

    /// <summary>
    /// Clears the prep area.
    /// </summary>
    private void ClearPrepArea()
    {
        if (m_AnchorSearchTransform != null)
        {
            PrepStation prepStation = m_AnchorSearchTransform.GetComponentInChildren<PrepStation>();
            if (prepStation != null)
            {
                // The item is read before UnslotItem so it can be destroyed once it has been
                // released from the slot.
                FoodItem item = prepStation.TreatSlot.Item;
                prepStation.TreatSlot.UnslotItem();
                if (item != null)
                {
                    MonoBehaviour.Destroy(item.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Clears the anchor of type.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    private void ClearAnchorOfType(CreativityLabState.eItemType itemType, bool clearSelectionList = true)
    {
        string anchorName = string.Empty;
        int slotNumber = 1;
        Transform anchor = null;
        do
        {
            anchorName = string.Empty;
            List<string> selectionList = null;
            switch (itemType)
            {
                case CreativityLabState.eItemType.FRUIT_SLICES:
                    anchorName = GetNumberedAnchorName(FRUIT_SLICES_NAME, slotNumber);
                    break;
                case CreativityLabState.eItemType.APPLIANCE:
                    ClearAppliance();
                    break;
                case CreativityLabState.eItemType.ICE_CREAM:
                    anchorName = GetNumberedAnchorName(ICE_CREAM_ANCHOR_NAME, slotNumber);
                    selectionList = m_SelectedFlavours;
                    break;
                case CreativityLabState.eItemType.TOPPINGS:
                    anchorName = GetNumberedAnchorName(TOPPINGS_ANCHOR_NAME, slotNumber);
                    selectionList = m_SelectedToppings;
                    break;
                case CreativityLabState.eItemType.SAUCES:
                    anchorName = GetNumberedAnchorName(SAUCES_ANCHOR_NAME, slotNumber);
                    selectionList = m_SelectedSauces;
                    break;
            }

            // When clearSelectionList is false, the selection survives the clear, which is what
            // ReloadDispensers relies on to rebuild the same dispensers.
            if (selectionList != null && clearSelectionList)
            {
                for (int i = 0; i < selectionList.Count; i++)
                {
                   selectionList[i] = eFoodItemId.NONE;
                }
            }

            // This walks numbered anchors from 01 upward and stops at the first missing one, so
            // slot anchors must be numbered without gaps.
            anchor = ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
            if (anchor != null)
            {
                Dispenser dispenser = anchor.GetComponentInChildren<Dispenser>();
                if (dispenser != null)
                {
                    MonoBehaviour.Destroy(dispenser.gameObject);
                }

                // Fruit slice anchors keep their advertising sprite hidden after clearing. Other
                // anchors show it again.
                if (itemType != CreativityLabState.eItemType.FRUIT_SLICES)
                {
                    AlriLix advertisingSprite = anchor.GetComponentInChildren<AlriLix>(true);
                    if (advertisingSprite != null)
                    {
                        advertisingSprite.MeshRenderer.enabled = true;
                    }
                }
            }

            slotNumber++;
        }
        while (anchor != null);
    }

    /// <summary>
    /// Clears the appliance.
    /// </summary>
    private void ClearAppliance()
    {
        // Always clear items on the counter
        Transform anchor = null;

        // Items held by the current state are removed before the appliance goes, so nothing placed
        // on it outlives it.
        if (m_CurrentState != null)
        {
            ((CreativityLabState)m_CurrentState).RemoveAllItems();
        }

        // Check both Appliance anchors for existing items
        anchor = ItemBuilderHelper.FindTransformOfName(string.Format(ANCHOR_NAME_FORMAT,
                                                                     STARTER_APPLIANCE_ANCHOR_NAME,
                                                                     string.Empty),
                                                       m_AnchorSearchTransform);
        if (anchor != null)
        {
            // LoadAndPlaceAsset names the instance after the anchor base name, for example
            // "Appliance_Starter" under "Attach_Appliance_Starter", which is how it is found here.
            Transform starterAppliance = anchor.Find(STARTER_APPLIANCE_ANCHOR_NAME);
            if (starterAppliance != null)
            {
                MonoBehaviour.Destroy(starterAppliance.gameObject);
            }
        }

        anchor = ItemBuilderHelper.FindTransformOfName(string.Format(ANCHOR_NAME_FORMAT,
                                                                     UPGRADED_APPLIANCE_ANCHOR_NAME,
                                                                     string.Empty),
                                                       m_AnchorSearchTransform);
        if (anchor != null)
        {
            Transform upgradedAppliance = anchor.Find(UPGRADED_APPLIANCE_ANCHOR_NAME);
            if (upgradedAppliance != null)
            {
                MonoBehaviour.Destroy(upgradedAppliance.gameObject);
            }
        }

        // Clear Left Items
        anchor = ItemBuilderHelper.FindTransformOfName(string.Format(ANCHOR_NAME_FORMAT, SHELF_LEFT_ANCHOR_NAME, string.Empty), m_AnchorSearchTransform);
        if (anchor != null)
        {
            Dispenser shelfItem = anchor.GetComponentInChildren<Dispenser>();
            if (shelfItem != null)
            {
                MonoBehaviour.Destroy(shelfItem.gameObject);
            }
        }

        // Clear left advertising
        if (m_ApplianceShadow != null)
        {
            m_ApplianceShadow.MeshRenderer.enabled = true;
        }

        // Clear all Right Items
        string anchorName = string.Empty;
        int counter = 1;
        do
        {
            // Right shelf anchors are "Attach_Item_ShelfRight01", "02", and so on. The loop stops
            // at the first missing number.
            anchorName = string.Format(ANCHOR_NAME_FORMAT,
                                       SHELF_RIGHT_ANCHOR_NAME,
                                       counter.ToString("00"));
            anchor = ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
            if (anchor != null)
            {
                Dispenser shelfItem = anchor.GetComponentInChildren<Dispenser>();
                if (shelfItem != null)
                {
                    MonoBehaviour.Destroy(shelfItem.gameObject);
                }
            }

            counter++;
        } while (anchor != null);

        // m_SelectedAppliance is not reset here, so this still sees the appliance that was just
        // removed. Its FRO_YO fruit slices and sauces are cleared along with it.
        if (m_SelectedAppliance == eTreatType.FRO_YO)
        {
            ClearAnchorOfType(CreativityLabState.eItemType.FRUIT_SLICES);
            ClearAnchorOfType(CreativityLabState.eItemType.SAUCES);
        }
    }

    /// <summary>
    /// Places the item.
    /// </summary>
    /// <returns><c>true</c>, if item was placed, <c>false</c> otherwise.</returns>
    /// <param name="itemInfo">Item info.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="itemType">Item type.</param>
    /// <param name="slotNumber">Slot number.</param>
    private bool PlaceItem(TruckItemInfo itemInfo,
                           string itemId,
                           CreativityLabState.eItemType itemType,
                           int slotNumber,
                           bool showPlacedParticle)
    {
        if (itemInfo == null)
        {
            Debug.LogError(string.Format("Could not find itemInfo for itemId: {0}", itemId));
            return false;
        }

        // Find the current anchor, then clear it of it's sprite and an items it currently has
        string anchorName = string.Empty;
        switch (itemType)
        {
            case CreativityLabState.eItemType.ICE_CREAM:
                anchorName = GetNumberedAnchorName(ICE_CREAM_ANCHOR_NAME, slotNumber);
                break;
            case CreativityLabState.eItemType.TOPPINGS:
                anchorName = GetNumberedAnchorName(TOPPINGS_ANCHOR_NAME, slotNumber);
                break;
            case CreativityLabState.eItemType.SAUCES:
                anchorName = GetNumberedAnchorName(SAUCES_ANCHOR_NAME, slotNumber);
                break;
            case CreativityLabState.eItemType.FRUIT_SLICES:
                anchorName = GetNumberedAnchorName(FRUIT_SLICES_NAME, slotNumber);
                break;
        }

        Transform anchor = ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
        if (anchor == null)
        {
            // Returns false with no state change when the numbered anchor does not exist.
            Debug.LogError("Could not find anchor named: " + anchorName + "under the Transform: " + m_AnchorSearchTransform);
            return false;
        }

        // Disable the current item if there is one
        Dispenser currentDispenser = anchor.GetComponentInChildren<Dispenser>();
        // The old dispenser is reported to the state and dropped from the selection before the new
        // one is added. This way the slot never holds two selected ids.
        if (currentDispenser != null && m_CurrentState != null)
        {
            ((CreativityLabState)m_CurrentState).OnItemRemoved(currentDispenser.name, slotNumber);
            RemoveSelection(currentDispenser.ItemToDispense.FoodItemId, itemType);
            MonoBehaviour.Destroy(currentDispenser.gameObject);
        }

        // Enable the advertising sprite on the anchor
        AlriLix advertisingSprite = anchor.GetComponentInChildren<AlriLix>(true);
        if (advertisingSprite != null)
        {
            // The sprite is re-enabled before the new asset is built. If creation fails below, the
            // now empty anchor still shows its sprite. It is hidden again only after a successful
            // placement.
            advertisingSprite.MeshRenderer.enabled = true;
        }

        // Load the the dispenser that goes on the anchor
        List<eTreatType> treatTypes = new List<eTreatType>();
        // The builder receives REGULAR plus the current appliance's treat type, so an item placed
        // before any appliance is chosen gets NONE as its second type.
        treatTypes.Add(eTreatType.REGULAR);
        treatTypes.Add(m_SelectedAppliance);

        GameObject newDispenser = m_ItemBuilder.CreateAsset(itemInfo, itemType, slotNumber, m_SharedMaterials, treatTypes);
        if (newDispenser == null)
        {
            Debug.LogError("Failed to create counter asset.");
            return false;
        }

        currentDispenser = newDispenser.GetComponentInChildren<Dispenser>();
        if (currentDispenser != null)
        {
            // The selection is recorded only when the built asset contains a Dispenser. An asset
            // without one is still attached and reported as placed.
            AddSelection(currentDispenser.ItemToDispense.FoodItemId, itemType, slotNumber);
            if (showPlacedParticle)
            {
                // Ice cream puffs play at the anchor itself, while every other type is raised by
                // PARTICLE_Y_OFFSET.
                PlayNewItemParticle(anchor, itemType != CreativityLabState.eItemType.ICE_CREAM);
            }
        }

        // RemoveItem finds a placed item by searching the anchor for a child of exactly this name,
        // so the name must stay equal to the item id.
        newDispenser.name = itemId;

        // Attach it to the anchor
        newDispenser.transform.parent = anchor;
        newDispenser.transform.localPosition = Vector3.zero;
        newDispenser.transform.localScale = Vector3.one;

        // Turn off the anchor sprite
        if (advertisingSprite != null)
        {
            advertisingSprite.MeshRenderer.enabled = false;
        }

        return true;
    }

    /// <summary>
    /// Places the appliance.
    /// </summary>
    /// <param name="isUpgraded">If set to <c>true</c> is upgraded.</param>
    /// <param name="characterId">Character identifier.</param>
    /// <param name="showPlacedParticle">If set to <c>true</c> show placed particle.</param>
    private void PlaceAppliance(bool isUpgraded, eCharacterId characterId, bool showPlacedParticle)
    {
        // Check both Appliance anchors for existing items
        string anchorName = string.Format(ANCHOR_NAME_FORMAT, (isUpgraded ? UPGRADED_APPLIANCE_ANCHOR_NAME : STARTER_APPLIANCE_ANCHOR_NAME), string.Empty);
        // The anchor name carries no number: "Attach_Appliance_Starter" or
        // "Attach_Appliance_Upgraded".
        Transform anchor = ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
        string assetPathCharacterName = characterId.EnumToAssetName();
        string prefabPath = string.Empty;
        if (anchor != null)
        {
            prefabPath = isUpgraded ? UPGRADED_APPLIANCE_PATH_FORMAT : STARTER_APPLIANCE_PATH_FORMAT;
            // For a character asset name N, the result is
            // "Prefabs/GameScene/N/N_Appliance_Starter" or
            // "Prefabs/GameScene/N/N_Appliance_Upgraded".
            prefabPath = string.Format(prefabPath, assetPathCharacterName);

            // Load the appliance and attach it to its anchor
            GameObject newDispenser = LoadAndPlaceAsset(anchorName,
                                                   ref anchor,
                                                   prefabPath,
                                                   isUpgraded ? UPGRADED_APPLIANCE_ANCHOR_NAME : STARTER_APPLIANCE_ANCHOR_NAME);

            if (newDispenser != null)
            {
                ApplianceContext applianceContext = newDispenser.GetComponentInChildren<ApplianceContext>();
                if (applianceContext != null)
                {
                    // The upgraded flag and the selected treat type change only when the loaded
                    // prefab has an ApplianceContext. Otherwise the previous values remain and
                    // SaveCounter writes them.
                    m_ApplianceIsUpgraded = isUpgraded;
                    m_SelectedAppliance = applianceContext.TreatType;

                    // Turn off the appliance shadow
                    if (m_ApplianceShadow != null)
                    {
                        m_ApplianceShadow.MeshRenderer.enabled = false;
                    }

                    // Play an appear particle if requested
                    if (showPlacedParticle)
                    {
                        PlayNewItemParticle(applianceContext.CenterPoint, false);
                    }

                    // FRO_YO empties the sauce anchors, fills the fruit slice anchors and hides
                    // the sauce shadows. ReloadDispensers repeats the last two steps after
                    // rebuilding.
                    if (applianceContext.TreatType == eTreatType.FRO_YO)
                    {
                        ClearAnchorOfType(CreativityLabState.eItemType.SAUCES);
                        PlaceRaspberrysFruits();
                        TurnOffSauceShadows();
                    }
                }
            }
        }

        // Always load these shelf items...these always get added
        anchorName = string.Format(ANCHOR_NAME_FORMAT,
                                   SHELF_LEFT_ANCHOR_NAME,
                                   string.Empty);
        // The shelves load even when the appliance anchor is missing, because they depend only on
        // the character. LoadAndPlaceAsset overwrites the anchor reference each time.
        prefabPath = string.Format(SHELF_LEFT_PATH_FORMAT, assetPathCharacterName);
        GameObject go = LoadAndPlaceAsset(anchorName,
                                          ref anchor,
                                          prefabPath,
                                          SHELF_LEFT_ANCHOR_NAME);

        if (go != null)
        {
            TreatContainer container = go.GetComponentInChildren<TreatContainer>();
            if (container != null)
            {
                // The left shelf's container is limited to CREATIVITY_LAB_NUMBER_TOPPINGS (4)
                // toppings in the lab.
                container.NumToppingsAllowed = CREATIVITY_LAB_NUMBER_TOPPINGS;
            }
        }

        List<GameObject> fruitShelfObjects = new List<GameObject>();
        for (int i = 0; i < MAX_NUMBER_OF_RIGHT_SHELVES; i++)
        {
            anchorName = string.Format(ANCHOR_NAME_FORMAT, SHELF_RIGHT_ANCHOR_NAME, (i + 1).ToString("00"));
            // Shelf i + 1 uses anchor "Attach_Item_ShelfRight0x" and prefab
            // "Prefabs/GameScene/N/Custom/Item_ShelfRight0x", for x from 1 to
            // MAX_NUMBER_OF_RIGHT_SHELVES.
            prefabPath = string.Format(SHELF_RIGHT_PATH_FORMAT, assetPathCharacterName, (i + 1).ToString("00"));
            go = LoadAndPlaceAsset(anchorName,
                                   ref anchor,
                                   prefabPath,
                                   SHELF_RIGHT_ANCHOR_NAME);

            if (characterId == eCharacterId.CHERRY)
            {
                // Only CHERRY keeps the right shelf objects, in shelf order, so their fruit can be
                // filtered by reward progress.
                fruitShelfObjects.Add(go);
            }
        }

        if (characterId == eCharacterId.CHERRY)
        {
            PlaceCherrysFruits(fruitShelfObjects);
        }
    }

    /// <summary>
    /// Gets the numbered name of the anchor.
    /// </summary>
    /// <returns>The numbered anchor name.</returns>
    /// <param name="baseAnchorName">Base anchor name.</param>
    /// <param name="number">Number.</param>
    private string GetNumberedAnchorName(string baseAnchorName, int number)
    {
        // Slot numbers are padded to two digits: ("Flavour", 3) gives "Attach_Flavour03" and 12
        // gives "Attach_Flavour12". From 100 on, the number is three digits wide.
        return string.Format(ANCHOR_NAME_FORMAT, baseAnchorName, number.ToString("00"));
    }

    /// <summary>
    /// Loads and places the asset.
    /// </summary>
    /// <returns>The and place asset.</returns>
    /// <param name="anchorName">Anchor name.</param>
    /// <param name="anchor">Anchor.</param>
    /// <param name="prefabPath">Prefab path.</param>
    /// <param name="name">Name.</param>
    private GameObject LoadAndPlaceAsset(string anchorName, ref Transform anchor, string prefabPath, string name)
    {
        GameObject itemToReturn = null;
        anchor = ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
        if (anchor != null)
        {
            GameObject asset = Resources.Load<GameObject>(prefabPath);
            if (asset != null)
            {
                itemToReturn = UnityEngine.Object.Instantiate(asset);
                itemToReturn.name = name;
                itemToReturn.transform.parent = anchor;
                itemToReturn.transform.localPosition = Vector3.zero;
                itemToReturn.transform.localScale = Vector3.one;
            }
        }

        return itemToReturn;
    }

    /// <summary>
    /// Adds the selection.
    /// </summary>
    /// <param name="foodItemId">Food item identifier.</param>
    /// <param name="itemType">Item type.</param>
    /// <param name="slotNumber">Slot number.</param>
    private void AddSelection(eFoodItemId foodItemId, CreativityLabState.eItemType itemType, int slotNumber)
    {
        List<string> selectionList = null;
        switch (itemType)
        {
            case CreativityLabState.eItemType.ICE_CREAM:
                selectionList = m_SelectedFlavours;
                break;
            case CreativityLabState.eItemType.TOPPINGS:
                selectionList = m_SelectedToppings;
                break;
            case CreativityLabState.eItemType.SAUCES:
                selectionList = m_SelectedSauces;
                break;
        }

        if (selectionList != null)
        {
            // Duplicate ids are ignored, so each flavour, topping or sauce appears at most once
            // per list. NONE always passes because it marks an empty slot and may repeat.
            if (!selectionList.Contains(foodItemId) || foodItemId == eFoodItemId.NONE)
            {
                // Slot numbers are 1-based. A slot past the end appends rather than landing at
                // that index: with 3 entries, slot 4 and slot 6 both end up at index 3.
                if (slotNumber > selectionList.Count)
                {
                    selectionList.Add(foodItemId);
                }
                else if (selectionList[slotNumber - 1] == eFoodItemId.NONE)
                {
                    // An empty slot is filled in place, so the list length and the index of every
                    // other slot stay the same.
                    selectionList[slotNumber - 1] = foodItemId;
                }
                else
                {
                    // An occupied slot pushes its entry and every later one down by one. For
                    // example, [A, NONE, C] with B placed in slot 1 becomes [B, A, NONE, C].
                    selectionList.Insert(Mathf.Max(slotNumber - 1, 0), foodItemId);
                }
            }
        }
    }

    /// <summary>
    /// Removes the selection.
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="itemType">Item type.</param>
    private void RemoveSelection(eFoodItemId foodItemId, CreativityLabState.eItemType itemType)
    {
        List<string> selectionList = null;
        switch (itemType)
        {
            case CreativityLabState.eItemType.ICE_CREAM:
                selectionList = m_SelectedFlavours;
                break;
            case CreativityLabState.eItemType.TOPPINGS:
                selectionList = m_SelectedToppings;
                break;
            case CreativityLabState.eItemType.SAUCES:
                selectionList = m_SelectedSauces;
                break;
        }

        if (selectionList != null && selectionList.Contains(foodItemId))
        {
            // Only the first match is reset. It becomes NONE rather than being removed, so later
            // entries keep the positions that match their numbered anchors. Removing B from [A, B,
            // C] gives [A, NONE, C], and C stays in slot 3.
            selectionList[selectionList.IndexOf(foodItemId)] = eFoodItemId.NONE;
        }
    }

    /// <summary>
    /// Saves the ccounter.
    /// </summary>
    private void SaveCounter()
    {
        Hashtable cachedCounterTable = new Hashtable();
       
        if (m_ApplianceIsUpgraded)
        {
            // Only one appliance key is written. LoadAppliance checks the starter key first, then
            // the upgraded one.
            cachedCounterTable.Add(UPGRADED_APPLIANCE_ANCHOR_NAME, m_SelectedAppliance.ToString());
        }
        else
        {
            cachedCounterTable.Add(STARTER_APPLIANCE_ANCHOR_NAME, m_SelectedAppliance.ToString());
        }

        // The lists are saved with their NONE entries, so each slot position survives a save and
        // load.
        cachedCounterTable.Add(ICE_CREAM_ANCHOR_NAME, m_SelectedFlavours);
        cachedCounterTable.Add(TOPPINGS_ANCHOR_NAME, m_SelectedToppings);
        // With no sauce entries the key is left out, and LoadDispensers then loads no sauces.
        if (m_SelectedSauces.Count > 0)
        {
            cachedCounterTable.Add(SAUCES_ANCHOR_NAME, m_SelectedSauces);
        }

        SaveManager.Instance.Save(CREATIVE_COUNTER_SAVE_KEY,
                                  BudgeJson.jsonEncode(cachedCounterTable, false, false));
    }

    /// <summary>
    /// Loads the truck info.
    /// </summary>
    /// <param name="foodItemId">Food item identifier.</param>
    /// <param name="itemType">Item type.</param>
    /// <param name="slotNumber">Slot number.</param>
    /// <param name="foodItemList">Food item list.</param>
    private void LoadTruckInfo(eFoodItemId foodItemId, CreativityLabState.eItemType itemType, int slotNumber, List<string> foodItemList)
    {
        // Only ice cream, toppings and sauces return item infos. For any other type, every id
        // falls through to an empty slot.
        TruckItemInfo[] items = GetItemInfosOfType(itemType);
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].FoodItemId == foodItemId)
            {
                // The id is recorded before PlaceItem runs, so AddSelection inside it sees the id
                // as present and does not add it a second time.
                if (!foodItemList.Contains(foodItemId))
                {
                    foodItemList.Add(items[i].FoodItemId);
                }

                PlaceItem(items[i], foodItemId.EnumToAssetName(), itemType, slotNumber, false);
                return;
            }
        }

        AddSelection(eFoodItemId.NONE, itemType, slotNumber);
    }

    /// <summary>
    /// Turns the sauce shadows off.
    /// </summary>
    private void TurnOffSauceShadows()
    {
        string anchorName = string.Empty;
        int counter = 1;
        Transform anchor = null;
        do
        {
            anchorName = GetNumberedAnchorName(SAUCES_ANCHOR_NAME, counter);
            anchor = ItemBuilderHelper.FindTransformOfName(anchorName, m_AnchorSearchTransform);
            if (anchor != null)
            {
                // This hides the shadow on every sauce anchor from Attach_Sauce01 up to the first
                // missing one.
                AlriLix shadow = anchor.GetComponentInChildren<AlriLix>(true);
                if (shadow != null)
                {
                    shadow.MeshRenderer.enabled = false;
                }
            }

            counter++;
        }
        while (anchor != null);
    }

    /// <summary>
    /// Plays the new item particle.
    /// </summary>
    /// <param name="parentTransform">Parent transform.</param>
    private void PlayNewItemParticle(Transform parentTransform, bool useOffset)
    {
        GameObject puffGameObject = m_AddObjectPuffPool.Get();
        if (puffGameObject != null)
        {
            puffGameObject.SetActive(true);
            // The puff is moved under this context and set to depth PARTICLE_DEPTH. An anchor at
            // (10, 200, 0) with the offset gives (10, 250, -60).
            puffGameObject.transform.parent = transform;
            Vector3 particlePosition = parentTransform.transform.position;
            if (useOffset)
            {
                particlePosition.y += PARTICLE_Y_OFFSET;
            }

            particlePosition.z = PARTICLE_DEPTH;
            puffGameObject.transform.position = particlePosition;

            ParticleSystem puffParticle = puffGameObject.GetComponent<ParticleSystem>();
            if (puffParticle != null)
            {
                puffParticle.Play();
                // The puff goes back to the pool once the particle has stopped and has no live
                // particles.
                this.StartStoppableCoroutine(ReturnPuffParticle(puffParticle), true);
            }
        }
    }

    /// <summary>
    /// Returns the puff particle to the pool.
    /// </summary>
    /// <returns>The puff particle.</returns>
    /// <param name="particle">Particle.</param>
    private IEnumerator ReturnPuffParticle(ParticleSystem particle)
    {
        while (particle != null && (particle.isPlaying || particle.IsAlive()))
        {
            yield return null;
        }

        m_AddObjectPuffPool.gameObject.SetActive(false);
        m_AddObjectPuffPool.Release(particle.gameObject);
    }

    /// <summary>
    /// Places the raspberry's fruits.
    /// </summary>
    private void PlaceRaspberrysFruits()
    {
        List<CrateRewardInfo> rewardInfos = AchievementManager.Instance.GetCrateRewards(eCharacterId.RASPBERRY);
        for (int i = 0; i < m_ItemBuilder.FruitSlices.Count; i++)
        {
            bool hasFound = false;
            for (int j = 0; j < rewardInfos.Count; j++)
            {
                for (int k = 0; k < rewardInfos[j].RewardContent.Count; k++)
                {
                    // Fruit slice i always goes into fruit anchor i + 1. It is placed when a
                    // completed RASPBERRY crate reward contains it, and left out when its reward
                    // is not yet completed.
                    if (eFoodItemId.SafeCast(rewardInfos[j].RewardContent[k]) == m_ItemBuilder.FruitSlices[i].FoodItemId)
                    {
                        if (rewardInfos[j].Achievement.IsCompleted)
                        {
                            PlaceItem(m_ItemBuilder.FruitSlices[i],
                                      m_ItemBuilder.FruitSlices[i].FoodItemId,
                                      CreativityLabState.eItemType.FRUIT_SLICES,
                                      i + 1,
                                      false);
                        }

                        hasFound = true;
                        break;
                    }
                }

                if (hasFound)
                {
                    hasFound = false;
                    break;
                }

                // If we get to the last one and we havent found the fruit...no crate achievement has been done, the fruit should
                // be locked
                if (j == rewardInfos.Count - 1)
                {
                    PlaceItem(m_ItemBuilder.FruitSlices[i],
                              m_ItemBuilder.FruitSlices[i].FoodItemId,
                              CreativityLabState.eItemType.FRUIT_SLICES,
                              i + 1,
                              false);
                }
            }
        }
    }

    /// <summary>
    /// Places the cherry's fruits.
    /// </summary>
    private void PlaceCherrysFruits(List<GameObject> fruits)
    {
        List<CrateRewardInfo> rewardInfos = AchievementManager.Instance.GetCrateRewards(eCharacterId.CHERRY);
        for (int i = 0; i < fruits.Count; i++)
        {
            FoodItemProgression foodItemProg = fruits[i].GetComponentInChildren<FoodItemProgression>(true);
            for (int j = 0; j < rewardInfos.Count; j++)
            {
                for (int k = 0; k < rewardInfos[j].RewardContent.Count; k++)
                {
                    // A shelf object is destroyed only when an uncompleted CHERRY reward contains
                    // its progression item. Objects matched by no reward stay.
                    if (foodItemProg != null
                        && eFoodItemId.SafeCast(rewardInfos[j].RewardContent[k]) == foodItemProg.FoodItemId
                        && !rewardInfos[j].Achievement.IsCompleted)
                    {
                        UnityEngine.Object.Destroy(fruits[i]);
                        break;
                    }
                }
            }
        }
    }

    #endregion

    static CreativityLabContext()
    {
        DEFAULT_APPLIANCE = eTreatType.NONE;

        // There are 4 flavour slots, 4 topping slots and 3 sauce slots by default, all empty
        // (NONE).
        List<string> flavours = new List<string>();
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        DEFAULT_FLAVOURS = flavours;

        flavours = new List<string>();
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        DEFAULT_TOPPINGS = flavours;

        flavours = new List<string>();
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        flavours.Add(eFoodItemId.NONE);
        DEFAULT_SAUCES = flavours;

        // These are filled in Awake and StartCounterSetup and cleared in OnDestroy and EndContext.
        m_NewItemsToReveal = new List<string>();
        m_LockedPacks = new List<string>();
        m_IsFirstVisit = false;
    }
}
