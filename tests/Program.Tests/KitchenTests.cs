// Issue 11, the in-game kitchen: start a level through the flow, serve customers, hearts, end of level, pause.
using System.Collections;
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class KitchenTests : World, System.IDisposable
{
    void System.IDisposable.Dispose()
    {
        SceneManager.sceneLoaded -= FillScene;
        SceneManager.sceneLoaded -= FillPausePopup;
        Dispose();
    }

    // ---- the kitchen as the InGame scene holds it ----

    InGameView m_View;
    CustomerManager m_Customers;
    SlotController m_Slots;
    RequestProgressionMeter m_Meter;
    UIButton m_PauseButton;

    /// <summary>Starts the app as the Player does, fills the InGame scene when it loads and enters the level.</summary>
    LevelDefinition StartLevel(string character, int levelIndex, LevelData levelData = null)
    {
        Boot(character, levelIndex);
        return EnterLevel(character, levelIndex, levelData);
    }

    void Boot(string character, int levelIndex)
    {
        // Art the Resources folder holds: the special customer's overlay
        GameObject overlay = new GameObject("SpecialCustomerOverlay");
        SpecialEventOverlay.sFadeInfo fade = new SpecialEventOverlay.sFadeInfo { Renderer = overlay.AddComponent<SpriteRenderer>(), Alpha = 0.5f };
        SpecialEventOverlay overlayPrefab = overlay.AddComponent<SpecialEventOverlay>();
        Set(overlayPrefab, "m_FadeInfos", new List<SpecialEventOverlay.sFadeInfo> { fade });
        Resources.Place("Prefabs/GameScene/Common/SpecialCustomerOverlay", overlayPrefab);
        // the hand-hint animation
        GameObject hand = new GameObject("HandHintsAnimation");
        hand.SetActive(false);
        hand.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        hand.AddComponent<PelviMex>();
        Resources.Place(HandHint.HINT_PREFAB_PATH, hand);
        // and the character's customer props (none)
        CustomerPropDefinition props = ScriptableObject.CreateInstance<CustomerPropDefinition>();
        Set(props, "m_Frequencies", new PropCategoryPropFrequencyFrequencyCalculatorDictionary());
        Set(props, "m_AllProps", new PropCategoryPropFrequencyListStringDictionary());
        Resources.Place("Gameplay/ScriptableObjects/CustomerProps/" + TelraTia.Extensions.EnumExtensions.EnumToAssetName(character) + "PropDefinition", props);

        new GameObject("AppLauncher").AddComponent<AppLauncher>();
        Frames(3);
        CameraManager.Instance.MainCamera.orthographicSize = 384f;
        CameraManager.Instance.GUICamera.orthographicSize = 384f;
        CameraManager.Instance.GUICamera.gameObject.AddComponent<CameraScreenshot>();
        Set(CircleTransitionManager.Instance, "m_Overlay", new GameObject("Overlay"));
        // The level's opening dialogue has been seen (the cutscene is another view's job)
        AchievementManager.Instance.SaveDialogueCutscene((eCharacterId)character, "Level" + (levelIndex + 1));
    }

    LevelDefinition EnterLevel(string character, int levelIndex, LevelData levelData)
    {
        SceneManager.sceneLoaded -= FillScene;
        SceneManager.sceneLoaded -= FillPausePopup;
        SceneManager.sceneLoaded += FillScene;
        SceneManager.sceneLoaded += FillPausePopup;
        LevelDefinition level = LevelDefinition.CreateLevel((eCharacterId)character, levelIndex, false);
        if (levelData != null) Set(level, "m_LevelData", levelData);
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_IN_GAME", new Dictionary<string, object> { { BaseInGameView.PARAM_KEY_LEVEL_DEFINITION, level } }));
        Frames(5);
        return level;
    }

    void FillScene(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "InGame") return;
        GameObject root = new GameObject("InGame");
        root.SetActive(false);
        GameObject templates = Child(root, "Templates");
        templates.SetActive(false);

        m_View = root.AddComponent<InGameView>();
        Set(m_View, "m_Touchblocker", Child(root, "TouchBlocker").AddComponent<TouchBlocker>());
        Set(m_View, "m_TransitionBlur", Child(root, "Blur").AddComponent<MeshRenderer>());
        GameObject pause = At(Child(root, "Pause"), PAUSE);
        pause.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        m_PauseButton = pause.AddComponent<UIButton>();
        Set(m_View, "m_PauseButton", m_PauseButton);
        Set(m_View, "m_Scene", root);

        // Truck: the REGULAR treat's cone dispenser and two ice-cream flavours
        GameObject truck = Child(root, "Truck");
        Set(m_View, "m_LayoutAnchor", truck.transform);
        truck.AddComponent<TruckLayoutProgression>();
        BuildTruck(truck);

        // Star meter
        GameObject meterObj = Child(root, "Meter");
        Set(m_View, "m_ProgressionMeterAnchor", meterObj.transform);
        m_Meter = meterObj.AddComponent<ThresholdProgressionMeter>();
        Set(m_Meter, "m_ProgressBar", meterObj.AddComponent<MeshRenderer>());
        Set(m_Meter, "m_LeftClippingLimit", Child(meterObj, "Left").transform);
        Set(m_Meter, "m_CurrentClippingLimit", Child(meterObj, "Current").transform);
        Child(meterObj, "Right").transform.position = new Vector3(100, 0, 0);
        Set(m_Meter, "m_RightClippingLimit", meterObj.transform.Find("Right"));
        Set(m_Meter, "m_OriginalMarker", Marker(meterObj, "Marker"));
        Set(m_View, "m_CustomerHeartTrailTarget", meterObj.transform);

        // Customers and their slots
        GameObject customersObj = Child(root, "Customers");
        m_Customers = customersObj.AddComponent<CustomerManager>();
        Set(m_View, "m_CustomerManager", m_Customers);
        Set(m_Customers, "m_BaseCustomer", CustomerTemplate(templates, "Customer"));
        Set(m_Customers, "m_BaseCustomerCharacter", CustomerTemplate(templates, "CustomerCharacter"));
        Set(m_Customers, "m_BackgroundBaseCustomer", CustomerTemplate(templates, "BackgroundCustomer"));
        Set(m_Customers, "m_CustomerPoolAnchor", Child(customersObj, "Pool").transform);
        Set(m_Customers, "m_BackgroundCustomerPoolAnchor", Child(customersObj, "BackgroundPool").transform);
        Set(m_Customers, "m_BackgroundAnchor", Child(customersObj, "Background").transform);
        SpecialEventController special = Child(customersObj, "SpecialEvent").AddComponent<SpecialEventController>();
        Set(m_Customers, "m_SpecialEventController", special);

        GameObject slotsObj = Child(customersObj, "Slots");
        m_Slots = slotsObj.AddComponent<SlotController>();
        Set(m_Customers, "m_SlotController", m_Slots);
        Set(m_Slots, "m_BaseSlot", SlotTemplate(templates));
        Set(m_Slots, "m_SlotAnchor", At(Child(slotsObj, "Anchor"), SLOTS).transform);
        Set(m_Slots, "m_CustomerStartPosition", Child(slotsObj, "Start").transform);
        slotsObj.transform.Find("Start").position = new Vector3(-600, 200, 0);
        Set(m_Slots, "m_CustomerStopPosition", Child(slotsObj, "Stop").transform);
        slotsObj.transform.Find("Stop").position = new Vector3(900, 200, 0);
        Set(m_Slots, "m_OffscreenSlotAnchor", Child(slotsObj, "Offscreen").transform);

        SceneManager.MoveGameObjectToScene(root, scene);
        root.SetActive(true);
    }

    PrepStation m_Prep;
    Trash m_Trash;
    static readonly Vector3 CONES = new Vector3(-300, -250, 0), VANILLA = new Vector3(-150, -250, 0), CHOCOLATE = new Vector3(-50, -250, 0),
        PREP = new Vector3(100, -100, 0), PAUSE = new Vector3(450, 330, 0), TRASH = new Vector3(300, -250, 0), SLOTS = new Vector3(0, 200, 0);

    /// <summary>The REGULAR treat's cone dispenser, vanilla and chocolate (a crate reward) flavours, a prep station and the trash.</summary>
    void BuildTruck(GameObject truck)
    {
        GameObject cones = At(Child(truck, "ConeDispenser"), CONES);
        GameObject cone = Item(cones, "Cone");
        TreatContainer container = cone.AddComponent<TreatContainer>();
        Set(container, "m_TreatType", "REGULAR");
        Set(container, "m_NumFlavoursAllowed", 2);
        Set(container, "m_FoodItemId", "REGULAR_CONE");
        FoodItem.sTreatSpecificSlot slots = new FoodItem.sTreatSpecificSlot(eTreatType.REGULAR);
        slots.m_FoodItemSlots.Add(new FoodItemSlot(Child(cone, "ScoopAnchor").transform, eFoodItemType.FLAVOUR));
        Set(container, "m_ChildSlots", new List<FoodItem.sTreatSpecificSlot> { slots });
        Set(container, "m_DefaultDragEndAction", DraggableItem.eDragEndAction.MOVE_BACK);
        Dispenser coneDispenser = cones.AddComponent<Dispenser>();
        Set(coneDispenser, "m_ItemToDispense", container);
        TreatTypeProgression treat = cones.AddComponent<TreatTypeProgression>();
        Set(treat, "m_TreatType", "REGULAR");
        Set(treat, "m_DispenserType", "REGULAR");
        Set(treat, "m_TreatDispenser", coneDispenser);

        Flavour(truck, "VANILLA_ICE_CREAM", VANILLA);
        Flavour(truck, "CHOCOLATE_ICE_CREAM", CHOCOLATE);

        GameObject prep = At(Child(truck, "PrepStation"), PREP);
        prep.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
        prep.AddComponent<DropZone>();
        m_Prep = prep.AddComponent<PrepStation>();
        Set(m_Prep, "m_TreatSlot", new FoodItemSlot(Child(prep, "TreatAnchor").transform, eFoodItemType.TREAT));

        GameObject trash = At(Child(truck, "Trash"), TRASH);
        trash.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
        trash.AddComponent<DropZone>();
        Animated(Child(trash, "Animation"), "Idle", "Hover_Anim", "Hover_Loop", "Drop_Anim");
        m_Trash = trash.AddComponent<Trash>();
    }

    static void Flavour(GameObject truck, string id, Vector3 position)
    {
        GameObject dispenserObj = At(Child(truck, id), position);
        FoodItem flavour = Item(dispenserObj, id).AddComponent<FoodItem>();
        Set(flavour, "m_FoodItemId", id);
        Set(flavour, "m_DefaultDragEndAction", DraggableItem.eDragEndAction.DESTROY);
        Set(dispenserObj.AddComponent<Dispenser>(), "m_ItemToDispense", flavour);
        dispenserObj.AddComponent<FoodItemProgression>();
    }

    static GameObject Item(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        go.AddComponent<DropZone>();
        return go;
    }

    static GameObject At(GameObject go, Vector3 position)
    {
        go.transform.position = position;
        return go;
    }

    /// <summary>A PelviMex over an Animator holding the named clips; each clip tells PelviMex when it ends.</summary>
    static PelviMex Animated(GameObject go, params string[] clipNames)
    {
        Animator animator = go.AddComponent<Animator>();
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        List<AnimationClip> clips = new List<AnimationClip>();
        foreach (string clipName in clipNames)
        {
            AnimationClip clip = new AnimationClip { name = clipName };
            clip.AddEvent(new AnimationEvent { functionName = PelviMex.ON_ANIMATION_END_CALLBACK_NAME, time = clip.length });
            clips.Add(clip);
        }
        controller.animationClips = clips.ToArray();
        animator.runtimeAnimatorController = controller;
        return go.AddComponent<PelviMex>();
    }

    /// <summary>A finger drag through TouchManager, from one world point to another, seen by the main camera.</summary>
    static void Drag(Vector3 from, Vector3 to)
    {
        Camera camera = CameraManager.Instance.MainCamera;
        Input.SetMouse(camera.WorldToScreenPoint(from), true);
        Frames(1);
        for (int i = 1; i <= 5; i++)
        {
            Input.SetMouse(camera.WorldToScreenPoint(Vector3.Lerp(from, to, i / 5f)), true);
            Frames(1);
        }
        Input.SetMouse(camera.WorldToScreenPoint(to), false);
        Frames(1);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static ProgressionMarker Marker(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        ProgressionMarker marker = go.AddComponent<ProgressionMarker>();
        Set(marker, "m_OnComplete", Child(go, "Star"));
        Set(marker, "m_BurstParticle", go.AddComponent<ParticleSystem>());
        return marker;
    }

    /// <summary>A bounce of one step, then to its end scale.</summary>
    static BouncyScale Bounce(GameObject go)
    {
        BouncyScale bounce = go.AddComponent<BouncyScale>();
        System.Type valueType = typeof(BouncyScale).GetNestedType("BounceValue", System.Reflection.BindingFlags.NonPublic);
        IList values = (IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(valueType));
        object step = System.Activator.CreateInstance(valueType);
        valueType.GetField("TimeToBounce").SetValue(step, 0.1f);
        valueType.GetField("Scale").SetValue(step, Vector3.one);
        values.Add(step);
        Set(bounce, "m_BounceValues", values);
        Set(bounce, "m_TimeBounceToEnd", 0.1f);
        Set(bounce, "m_ItemToScale", go);
        return bounce;
    }

    /// <summary>A customer with its animations: PAYOFF (the correct-treat clip) tells PelviMex when it ends.</summary>
    static Customer CustomerTemplate(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        Customer customer = go.AddComponent<Customer>();
        Set(customer, "m_WalkSpeed", 400f);
        GameObject anim = Child(go, "Animation");
        anim.AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        Animated(anim, "IDLE_HAPPY", "IDLE_NEUTRAL", "IDLE_SAD", "WALKING_CONE", "WALKING_HAPPY", "WALKING_SAD", "PAYOFF", "REACTION_NO");
        Child(anim, "ROOT");
        Child(anim, "Anchor_IceCream_child");
        return customer;
    }

    static CustomerSlot SlotTemplate(GameObject parent)
    {
        GameObject go = Child(parent, "CustomerSlot");
        CustomerSlot slot = go.AddComponent<CustomerSlot>();
        BoxCollider2D zoneCollider = go.AddComponent<BoxCollider2D>();
        zoneCollider.size = new Vector2(100, 150);
        Set(slot, "m_DropZone", go.AddComponent<DropZone>());
        PolygonCollider2D polygon = go.AddComponent<PolygonCollider2D>();
        polygon.points = new[] { new Vector2(-50, -75), new Vector2(50, -75), new Vector2(50, 75), new Vector2(-50, 75) };
        Set(slot, "m_Collider", polygon);
        Set(slot, "m_CustomerAnchor", Child(go, "CustomerAnchor").transform);
        Set(slot, "m_ParticleSystem", go.AddComponent<ParticleSystem>());

        GameObject bubbleObj = Child(go, "Bubble");
        RequestBubble bubble = bubbleObj.AddComponent<RequestBubble>();
        foreach (string button in new[] { "Grow", "Shrink" })
        {
            GameObject buttonObj = Child(bubbleObj, button);
            buttonObj.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
            Set(bubble, "m_" + button + "Button", buttonObj.AddComponent<UIButton>());
        }
        Set(bubble, "m_TreatAnchor", Child(bubbleObj, "TreatAnchor"));
        Set(bubble, "m_BubbleAnchor", Child(bubbleObj, "BubbleAnchor"));
        Set(bubble, "m_Pulse", bubbleObj.AddComponent<Pulse>());
        Set(bubble, "m_DisappearBounce", Bounce(bubbleObj));
        Set(slot, "m_RequestBubble", bubble);

        GameObject heartsObj = Child(go, "Hearts");
        HeartController hearts = heartsObj.AddComponent<HeartController>();
        GameObject heartObj = Child(parent, "Heart");
        CustomerHeart heart = heartObj.AddComponent<CustomerHeart>();
        Set(heart, "m_FullSprite", heartObj.AddComponent<SpriteRenderer>());
        Set(heart, "m_ExplodeParticles", heartObj.AddComponent<ParticleSystem>());
        Set(heart, "m_Pulse", heartObj.AddComponent<Pulse>());
        Set(hearts, "m_BaseHeart", heart);
        Set(hearts, "m_HeartAnchor", heartsObj.transform);
        Set(slot, "m_HeartController", hearts);

        GameObject trailObj = Child(go, "HeartTrail");
        trailObj.AddComponent<BezierPath>();
        ProgressionTrail trail = trailObj.AddComponent<ProgressionTrail>();
        Set(trail, "m_HeartRenderer", Child(trailObj, "Heart").AddComponent<SpriteRenderer>());
        Set(trail, "m_LeftTrailAnchor", Child(trailObj, "Left").transform);
        Set(trail, "m_RightTrailAnchor", Child(trailObj, "Right").transform);
        Set(slot, "m_HeartTrailTemplate", trail);
        return slot;
    }

    // ---- jobs ----

    [Fact]
    public void StartLevel_SetsUpKitchenAndFirstWaveCustomersArriveAfterTheirDelays()
    {
        StartLevel("STRAWBERRY", 0);
        Assert.Same(m_View, FlowManager.Instance.CurrentView);
        // Chocolate is in a crate not yet won: its dispenser stays locked, vanilla and the cones are in use
        TruckLayoutProgression truck = m_View.GetComponentInChildren<TruckLayoutProgression>();
        List<string> available = truck.AvailableFoodItemDispensers.ConvertAll(d => (string)d.ItemToDispense.FoodItemId);
        Assert.Equal(new[] { "VANILLA_ICE_CREAM" }, available);
        Assert.True(m_View.transform.Find("Truck/CHOCOLATE_ICE_CREAM").GetComponent<FoodItemProgression>().IsLocked);
        Assert.True(truck.AvailableContainerDispensers.ContainsKey(eTreatType.REGULAR));
        Seconds(2);
        Assert.Equal(1, ActiveCustomers());
        Seconds(4);
        Assert.Equal(2, ActiveCustomers());
    }

    [Fact]
    public void ServeCustomer_RightTreatSatisfiesAndSendsCustomerAway_WrongTreatIsRefused()
    {
        StartLevel("STRAWBERRY", 0);
        Seconds(3);
        CustomerSlot slot = Get<List<CustomerSlot>>(m_Slots, "m_Slots").Find(s => s.Customer != null);
        Assert.NotNull(slot.Request.RequestVisual);
        Assert.Equal(new[] { eFoodItemId.VANILLA_ICE_CREAM }, slot.Request.RequestVisual.FoodItems);

        // An empty cone on the prep station, given to the customer: refused, it goes back
        Drag(CONES, PREP);
        TreatContainer cone = m_Prep.TreatSlot.Item as TreatContainer;
        Assert.NotNull(cone);
        Drag(PREP, slot.transform.position);
        Seconds(1.5f);
        Assert.Same(cone, m_Prep.TreatSlot.Item);
        Assert.NotNull(slot.Customer);

        // Vanilla on the cone, then the cone to the customer
        Drag(VANILLA, PREP);
        Assert.Equal(new[] { eFoodItemId.VANILLA_ICE_CREAM }, cone.FoodItems);
        Customer customer = slot.Customer;
        Drag(PREP, slot.transform.position);
        Assert.Null(m_Prep.TreatSlot.Item);
        Assert.Equal(0f, m_Meter.TargetClippingRatio);
        Seconds(2);
        Assert.NotSame(customer, slot.Customer);
        Assert.True(m_Meter.TargetClippingRatio > 0f);
    }

    /// <summary>A one-customer level asking for a vanilla cone, as the level data would give it.</summary>
    static LevelData OneCustomerLevel(bool specialEvent, int minHearts, float heartDepletionTime)
    {
        string json = "{\"L\":{\"Level ID\":\"TEST_1\",\"3 STARS\":60,\"SPECIAL EVENT\":" + (specialEvent ? "true" : "false")
            + ",\"waves\":[{\"Wave ID\":\"TEST_1_WAVE_1\",\"Max Customers\":1,\"Customers\":[{\"Customer\":\"CUSTOMER_01\",\"Min Hearts\":" + minHearts
            + ",\"Heart Depletion Time\":" + heartDepletionTime + ",\"Delay\":0,\"Treat Type\":\"REGULAR\",\"Requests\":[\"VANILLA_ICE_CREAM\"]}]}]}}";
        TelraTia.JsonUtilities.JSONFile file = ScriptableObject.CreateInstance<TelraTia.JsonUtilities.JSONFile>();
        file.ParseFromString(json);
        return new LevelData(eCharacterId.STRAWBERRY, file.GetObjectValue("L", null), "");
    }

    CustomerSlot OccupiedSlot()
    {
        return Get<List<CustomerSlot>>(m_Slots, "m_Slots").Find(s => s.Customer != null);
    }

    void ServeVanillaCone(CustomerSlot slot)
    {
        Drag(CONES, PREP);
        Drag(VANILLA, PREP);
        Drag(PREP, slot.transform.position);
    }

    static void Tap(Vector3 world)
    {
        Camera camera = CameraManager.Instance.MainCamera;
        Input.SetMouse(camera.WorldToScreenPoint(world), true);
        Frames(1);
        Input.SetMouse(camera.WorldToScreenPoint(world), false);
        Frames(1);
    }

    [Fact]
    public void HeartsRunOut_UnservedCustomerLeavesUnhappy()
    {
        StartLevel("STRAWBERRY", 0, OneCustomerLevel(false, 0, 1f));
        Seconds(2.5f);
        CustomerSlot slot = OccupiedSlot();
        Customer customer = slot.Customer;
        HeartController hearts = Get<HeartController>(slot, "m_HeartController");
        Assert.Equal(3, hearts.NumHeartsLeft);
        Seconds(1.7f);
        Assert.Equal(2, hearts.NumHeartsLeft);
        Assert.Same(customer, slot.Customer);
        Seconds(3.5f);
        Assert.Equal(0, hearts.NumHeartsLeft);
        Assert.Null(slot.Customer);
        Assert.Equal("WALKING_SAD", customer.GetComponentInChildren<PelviMex>().CurrentAnimation);
        Assert.Equal(0f, m_Meter.TargetClippingRatio);
    }

    [Fact]
    public void EndOfLevel_StarsRecordedAndPayoffTriggered()
    {
        StartLevel("STRAWBERRY", 0, OneCustomerLevel(false, 1, 20f));
        Seconds(2.5f);
        ServeVanillaCone(OccupiedSlot());
        Seconds(8);
        Assert.Equal("PAYOFF_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Equal(3, AchievementManager.Instance.GetNumberOfStars(eCharacterId.STRAWBERRY, 0));
    }

    [Fact]
    public void TrashTakesDroppedTreat_PrepStationHoldsContainerForTopping()
    {
        StartLevel("STRAWBERRY", 0);
        Drag(CONES, PREP);
        TreatContainer cone = m_Prep.TreatSlot.Item as TreatContainer;
        Assert.True(cone.IsOnPrepStation && cone.DropZoneActive);
        Drag(VANILLA, PREP);
        Assert.Equal(new[] { eFoodItemId.VANILLA_ICE_CREAM }, cone.FoodItems);

        Drag(PREP, TRASH);
        Frames(2);
        Assert.True(cone == null);
        Assert.Null(m_Prep.TreatSlot.Item);
    }

    static readonly string BONUS_CHANCE_KEY = TelraTia.Extensions.EnumExtensions.EnumToAssetName("STRAWBERRY") + "BonusRound_CurrentProbability";

    [Fact]
    public void EndOfLevel_NoSpecialCustomerAtStartingProbability_ChanceGrows()
    {
        // Starting probability 0: no bonus customer, the chance grows for next time and the payoff comes
        StartLevel("STRAWBERRY", 5, OneCustomerLevel(true, 0, 0.5f));
        Seconds(12);
        Assert.Equal("PAYOFF_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Equal(1f, SaveManager.Instance.Load(BONUS_CHANCE_KEY, 0f));
    }

    [Fact]
    public void EndOfLevel_SpecialCustomerComesBySavedProbability()
    {
        // With the saved chance at 1 the special customer comes after the waves, and the chance starts over
        Boot("STRAWBERRY", 5);
        SaveManager.Instance.Save(BONUS_CHANCE_KEY, 1f);
        EnterLevel("STRAWBERRY", 5, OneCustomerLevel(true, 0, 0.5f));
        Seconds(12);
        Assert.Equal("IN_GAME", FlowManager.Instance.CurrentViewNode.Key);
        CustomerSlot slot = OccupiedSlot();
        Assert.Contains(slot.Customer.CustomerData.CustomerId, eCustomerId.SPECIAL_CUSTOMERS);
        Assert.Equal(0f, SaveManager.Instance.Load(BONUS_CHANCE_KEY, 0f));
    }

    [Fact]
    public void Pause_OpensPopupWhoseChoicesResumeRestartOrLeave()
    {
        StartLevel("STRAWBERRY", 0);
        Seconds(1);
        Tap(PAUSE);
        Frames(5);
        Assert.True(PauseManager.Instance.IsPaused);
        Assert.Equal("PAUSE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        HeartController hearts = Get<HeartController>(OccupiedSlot(), "m_HeartController");
        float ratio = hearts.HeartsRatio;
        Seconds(2);
        Assert.Equal(ratio, hearts.HeartsRatio);

        // Play: back to the kitchen
        Tap(m_PopupPlay);
        Frames(30);
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.Same(m_View, FlowManager.Instance.CurrentView);

        // Restart: the level again
        InGameView first = m_View;
        Tap(PAUSE);
        Frames(5);
        Tap(m_PopupRestart);
        Frames(30);
        Assert.Equal("IN_GAME", FlowManager.Instance.CurrentViewNode.Key);
        Assert.NotSame(first, m_View);
        Assert.Same(m_View, FlowManager.Instance.CurrentView);

        // Sub map: leave the level for the character's map
        Tap(PAUSE);
        Frames(5);
        Assert.Equal("PAUSE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Tap(m_PopupSubMap);
        Frames(30);
        Assert.Equal("SUB_MAP", FlowManager.Instance.CurrentViewNode.Key);
    }

    static readonly Vector3 POPUP_PLAY = new Vector3(-100, 0, 0), POPUP_RESTART = new Vector3(0, 0, 0), POPUP_SUBMAP = new Vector3(100, 0, 0);
    Vector3 m_PopupPlay = POPUP_PLAY, m_PopupRestart = POPUP_RESTART, m_PopupSubMap = POPUP_SUBMAP;

    void FillPausePopup(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "PausePopup") return;
        GameObject root = new GameObject("PausePopup");
        root.SetActive(false);
        PausePopupView view = root.AddComponent<PausePopupView>();
        Set(view, "m_BlurryBackground", Child(root, "Blur").AddComponent<MeshRenderer>());
        Set(view, "m_OutlineText", Child(root, "Title").AddComponent<TextMesh>());
        UIButton play = PopupButton<ActionUIButton>(root, "Play", POPUP_PLAY);
        play.m_ActionKey = "CLOSE";
        Set(view, "m_PlayButton", play);
        Set(view, "m_RestartButton", PopupButton<UIButton>(root, "Restart", POPUP_RESTART));
        Set(view, "m_SubMapButton", PopupButton<UIButton>(root, "SubMap", POPUP_SUBMAP));
        SceneManager.MoveGameObjectToScene(root, scene);
        root.SetActive(true);
    }

    static T PopupButton<T>(GameObject root, string name, Vector3 position) where T : UIButton
    {
        GameObject go = At(Child(root, name), position);
        go.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
        T button = go.AddComponent<T>();
        button.m_TouchPriority = TouchHandler.Priority.High;
        return button;
    }

    int ActiveCustomers()
    {
        int count = 0;
        foreach (CustomerSlot slot in Get<List<CustomerSlot>>(m_Slots, "m_Slots"))
            if (slot.Customer != null) count++;
        return count;
    }
}
