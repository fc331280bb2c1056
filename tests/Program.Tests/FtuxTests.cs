// Issue 12, first-time tutorials in the kitchen: the core treat tutorial, the progression tutorial,
// an appliance tutorial and the disabled-appliance tap hint.
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FtuxTests : World, System.IDisposable
{
    void System.IDisposable.Dispose()
    {
        SceneManager.sceneLoaded -= FillScene;
        // The tutorial's static switches live across levels: a test that stops mid-tutorial leaves them set.
        HeartController.m_FtuxHeartRestriction = false;
        SlotController.m_MoreThanOneCustomerAllowed = true;
        CustomerHeart.m_IsDepletionPausedForFTUX = false;
        Dispose();
    }

    // ---- the kitchen as the InGame scene holds it (after KitchenTests' scene), with the tutorials ----

    InGameView m_View;
    SlotController m_Slots;
    PrepStation m_Prep;
    InGameCoreFtuxContext m_Core;
    InGameProgressionFtuxContext m_Progression;
    ArrowHint m_RequestArrow, m_HeartsArrow, m_MeterArrow;
    GameObject m_MeterObj;
    System.Action<GameObject, GameObject> m_AddToScene;

    static readonly Vector3 CONES = new Vector3(-300, -250, 0), VANILLA = new Vector3(-150, -250, 0), STRAWBERRY = new Vector3(-50, -250, 0),
        TOPPING = new Vector3(50, -250, 0), SAUCE = new Vector3(150, -250, 0), PREP = new Vector3(100, -100, 0), TRASH = new Vector3(300, -250, 0), SLOTS = new Vector3(0, 200, 0);

    void Boot()
    {
        CustomerPropDefinition props = ScriptableObject.CreateInstance<CustomerPropDefinition>();
        Set(props, "m_Frequencies", new PropCategoryPropFrequencyFrequencyCalculatorDictionary());
        Set(props, "m_AllProps", new PropCategoryPropFrequencyListStringDictionary());
        Resources.Place("Gameplay/ScriptableObjects/CustomerProps/" + TelraTia.Extensions.EnumExtensions.EnumToAssetName("STRAWBERRY") + "PropDefinition", props);

        // The highlight voice-overs the game's data holds, a second each
        foreach (string key in new[] { "FTUX_ICECREAM_01_REQUEST", "FTUX_HEARTS_01", "FTUX_HEARTS_02" })
        {
            TelraTia.Voiceovers.VoiceoverResources.Voiceover vo = ScriptableObject.CreateInstance<TelraTia.Voiceovers.VoiceoverResources.Voiceover>();
            Set(vo, "m_AudioClip", AudioClip.Create(key, 44100, 1, 44100, false));
            Resources.Place("Voiceovers/" + key, vo);
        }

        // The pulse tap hint the Resources folder holds: a particle pulse played on demand
        GameObject pulse = new GameObject("PulseTapHint");
        GameObject particles = Child(pulse, "Pulse");
        particles.SetActive(false);
        ParticleSystem.MainModule pulseMain = particles.AddComponent<ParticleSystem>().main;
        pulseMain.playOnAwake = false;
        particles.SetActive(true);
        Resources.Place("Prefabs/Hints/PulseTapHint", pulse.AddComponent<PulseTapHint>());

        // and the reminder bubble, holding the reminded item in its anchor
        ReminderBubble reminder = new GameObject("ReminderBubble").AddComponent<ReminderBubble>();
        Set(reminder, "m_ItemAnchor", Child(reminder.gameObject, "ItemAnchor").AddComponent<BoxCollider2D>());
        Resources.Place("Prefabs/Hints/ReminderBubble", reminder);

        new GameObject("AppLauncher").AddComponent<AppLauncher>();
        Frames(3);
        CameraManager.Instance.MainCamera.orthographicSize = 384f;
        CameraManager.Instance.GUICamera.orthographicSize = 384f;
        CameraManager.Instance.GUICamera.gameObject.AddComponent<CameraScreenshot>();
        Set(CircleTransitionManager.Instance, "m_Overlay", new GameObject("Overlay"));
        AchievementManager.Instance.SaveDialogueCutscene(eCharacterId.STRAWBERRY, "Level1");
    }

    void EnterLevel(LevelData levelData)
    {
        SceneManager.sceneLoaded -= FillScene;
        SceneManager.sceneLoaded += FillScene;
        LevelDefinition level = LevelDefinition.CreateLevel(eCharacterId.STRAWBERRY, 0, false);
        Set(level, "m_LevelData", levelData);
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_IN_GAME", new Dictionary<string, object> { { BaseInGameView.PARAM_KEY_LEVEL_DEFINITION, level } }));
        Frames(5);
    }

    /// <summary>Customers of a treat asking for the given items, one at a time, as the level data would give them.</summary>
    static LevelData Level(string treat, int customers, params string[] requests)
    {
        string customer = "{\"Customer\":\"CUSTOMER_01\",\"Min Hearts\":0,\"Heart Depletion Time\":60,\"Delay\":0,\"Treat Type\":\"" + treat + "\",\"Requests\":[\""
            + string.Join("\",\"", requests) + "\"]}";
        string json = "{\"L\":{\"Level ID\":\"TEST_1\",\"3 STARS\":60,\"SPECIAL EVENT\":false,\"waves\":[{\"Wave ID\":\"TEST_1_WAVE_1\",\"Max Customers\":1,\"Customers\":["
            + string.Join(",", System.Linq.Enumerable.Repeat(customer, customers)) + "]}]}}";
        TelraTia.JsonUtilities.JSONFile file = ScriptableObject.CreateInstance<TelraTia.JsonUtilities.JSONFile>();
        file.ParseFromString(json);
        return new LevelData(eCharacterId.STRAWBERRY, file.GetObjectValue("L", null), "");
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
        Set(m_View, "m_PauseButton", Child(root, "Pause").AddComponent<UIButton>());
        Set(m_View, "m_Scene", root);
        Child(root, "VO").AddComponent<InGameVoiceOverEventHandler>();

        GameObject truck = Child(root, "Truck");
        Set(m_View, "m_LayoutAnchor", truck.transform);
        truck.AddComponent<TruckLayoutProgression>();
        BuildTruck(truck);

        m_MeterObj = At(Child(root, "Meter"), new Vector3(-400, 330, 0));
        ThresholdProgressionMeter meter = m_MeterObj.AddComponent<ThresholdProgressionMeter>();
        Set(m_View, "m_ProgressionMeterAnchor", m_MeterObj.transform);
        Set(meter, "m_ProgressBar", m_MeterObj.AddComponent<MeshRenderer>());
        Set(meter, "m_LeftClippingLimit", Child(m_MeterObj, "Left").transform);
        Set(meter, "m_CurrentClippingLimit", Child(m_MeterObj, "Current").transform);
        Set(meter, "m_RightClippingLimit", At(Child(m_MeterObj, "Right"), new Vector3(-300, 330, 0)).transform);
        GameObject marker = Child(m_MeterObj, "Marker");
        Set(marker.AddComponent<ProgressionMarker>(), "m_OnComplete", Child(marker, "Star"));
        Set(marker.GetComponent<ProgressionMarker>(), "m_BurstParticle", marker.AddComponent<ParticleSystem>());
        Set(meter, "m_OriginalMarker", marker.GetComponent<ProgressionMarker>());
        Set(m_View, "m_CustomerHeartTrailTarget", m_MeterObj.transform);

        GameObject customersObj = Child(root, "Customers");
        CustomerManager customers = customersObj.AddComponent<CustomerManager>();
        Set(m_View, "m_CustomerManager", customers);
        Set(customers, "m_BaseCustomer", CustomerTemplate(templates, "Customer"));
        Set(customers, "m_BaseCustomerCharacter", CustomerTemplate(templates, "CustomerCharacter"));
        Set(customers, "m_BackgroundBaseCustomer", CustomerTemplate(templates, "BackgroundCustomer"));
        Set(customers, "m_CustomerPoolAnchor", Child(customersObj, "Pool").transform);
        Set(customers, "m_BackgroundCustomerPoolAnchor", Child(customersObj, "BackgroundPool").transform);
        Set(customers, "m_BackgroundAnchor", Child(customersObj, "Background").transform);
        Set(customers, "m_SpecialEventController", Child(customersObj, "SpecialEvent").AddComponent<SpecialEventController>());
        GameObject slotsObj = Child(customersObj, "Slots");
        m_Slots = slotsObj.AddComponent<SlotController>();
        Set(customers, "m_SlotController", m_Slots);
        Set(m_Slots, "m_BaseSlot", SlotTemplate(templates));
        Set(m_Slots, "m_SlotAnchor", At(Child(slotsObj, "Anchor"), SLOTS).transform);
        Set(m_Slots, "m_CustomerStartPosition", At(Child(slotsObj, "Start"), new Vector3(-600, 200, 0)).transform);
        Set(m_Slots, "m_CustomerStopPosition", At(Child(slotsObj, "Stop"), new Vector3(900, 200, 0)).transform);
        Set(m_Slots, "m_OffscreenSlotAnchor", Child(slotsObj, "Offscreen").transform);

        // The tutorials: each a context with its states as children, chained in the inspector
        GameObject core = Child(root, "CoreFtux");
        m_Core = core.AddComponent<InGameCoreFtuxContext>();
        Set(m_Core, "m_TreatType", "REGULAR");
        HighlightRequestState highlight = FtuxState<HighlightRequestState>(core, "HIGHTLIGHT_REQUEST_STATE", "TREAT_CONTAINER_FTUX_STATE");
        Set(highlight, "m_Hint", m_RequestArrow = Arrow(core, "RequestArrow"));
        FtuxState<TreatContainerFtuxState>(core, "TREAT_CONTAINER_FTUX_STATE", "ICE_CREAM_FLAVOUR_FTUX_STATE");
        FtuxState<IceCreamFlavourFtuxState>(core, "ICE_CREAM_FLAVOUR_FTUX_STATE", "SAUCE_AND_TOPPING_FTUX_STATE");
        FtuxState<SauceAndToppingFtuxState>(core, "SAUCE_AND_TOPPING_FTUX_STATE", "FULFILL_REQUEST_FTUX_STATE");
        FtuxState<FulfillRequestFtuxState>(core, "FULFILL_REQUEST_FTUX_STATE", "FTUX_COMPLETED_STATE");
        FtuxState<FtuxCompleteState>(core, "FTUX_COMPLETED_STATE", null);

        GameObject progression = Child(root, "ProgressionFtux");
        m_Progression = progression.AddComponent<InGameProgressionFtuxContext>();
        Set(m_Progression, "m_TreatType", "REGULAR");
        FtuxState<PauseRequestCompletionState>(progression, "WAIT_FOR_NEW_REQUEST_STATE", "HIGHTLIGHT_HEARTS_STATE");
        Set(FtuxState<HighlightHeartsState>(progression, "HIGHTLIGHT_HEARTS_STATE", "HIGHTLIGHT_STARMETER_STATE"), "m_Hint", m_HeartsArrow = Arrow(progression, "HeartsArrow"));
        HighlightStarMeterState meterState = FtuxState<HighlightStarMeterState>(progression, "HIGHTLIGHT_STARMETER_STATE", "FTUX_COMPLETED_STATE");
        Set(meterState, "m_Hint", m_MeterArrow = Arrow(progression, "MeterArrow"));
        Set(meterState, "m_StarMeterTransform", m_MeterObj.transform);
        FtuxState<FtuxCompleteState>(progression, "FTUX_COMPLETED_STATE", null);

        m_AddToScene?.Invoke(root, truck);
        SceneManager.MoveGameObjectToScene(root, scene);
        root.SetActive(true);
    }

    static T FtuxState<T>(GameObject context, string id, string next) where T : InGameFtuxState
    {
        T state = Child(context, id).AddComponent<T>();
        state.m_CoreFtuxStateId = id;
        state.m_NextFtuxStateId = next;
        return state;
    }

    static ArrowHint Arrow(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        ArrowHint arrow = go.AddComponent<ArrowHint>();
        Set(arrow, "m_ArrowHint", Child(go, "Arrow"));
        return arrow;
    }

    /// <summary>A cone dispenser; vanilla (whose scoop takes a topping and a sauce) and strawberry flavours; strawberries; chocolate sauce; a prep station and the trash.</summary>
    void BuildTruck(GameObject truck)
    {
        GameObject cones = At(Child(truck, "ConeDispenser"), CONES);
        GameObject cone = Item(cones, "Cone");
        TreatContainer container = cone.AddComponent<TreatContainer>();
        Set(container, "m_TreatType", "REGULAR");
        Set(container, "m_NumFlavoursAllowed", 1);
        Set(container, "m_FoodItemId", "REGULAR_CONE");
        Set(container, "m_ChildSlots", Slots(cone, eFoodItemType.FLAVOUR));
        Set(container, "m_DefaultDragEndAction", DraggableItem.eDragEndAction.MOVE_BACK);
        Dispenser coneDispenser = cones.AddComponent<Dispenser>();
        Set(coneDispenser, "m_ItemToDispense", container);
        TreatTypeProgression treat = cones.AddComponent<TreatTypeProgression>();
        Set(treat, "m_TreatType", "REGULAR");
        Set(treat, "m_DispenserType", "REGULAR");
        Set(treat, "m_TreatDispenser", coneDispenser);

        Set(Food(truck, "VANILLA_ICE_CREAM", VANILLA), "m_ChildSlots", Slots(truck.transform.Find("VANILLA_ICE_CREAM/VANILLA_ICE_CREAM").gameObject, eFoodItemType.TOPPING, eFoodItemType.SAUCE));
        Food(truck, "STRAWBERRY_ICE_CREAM", STRAWBERRY);
        Food(truck, "STRAWBERRIES", TOPPING);
        Food(truck, "CHOCOLATE_SAUCE", SAUCE);

        GameObject prep = At(Child(truck, "PrepStation"), PREP);
        prep.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
        prep.AddComponent<DropZone>();
        m_Prep = prep.AddComponent<PrepStation>();
        Set(m_Prep, "m_TreatSlot", new FoodItemSlot(Child(prep, "TreatAnchor").transform, eFoodItemType.TREAT));

        GameObject trash = At(Child(truck, "Trash"), TRASH);
        trash.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
        trash.AddComponent<DropZone>();
        Animated(Child(trash, "Animation"), "Idle", "Hover_Anim", "Hover_Loop", "Drop_Anim");
        trash.AddComponent<Trash>();
    }

    static List<FoodItem.sTreatSpecificSlot> Slots(GameObject owner, params eFoodItemType[] types)
    {
        FoodItem.sTreatSpecificSlot slots = new FoodItem.sTreatSpecificSlot(eTreatType.REGULAR);
        foreach (eFoodItemType type in types)
            slots.m_FoodItemSlots.Add(new FoodItemSlot(Child(owner, type + "Anchor").transform, type));
        return new List<FoodItem.sTreatSpecificSlot> { slots };
    }

    static FoodItem Food(GameObject truck, string id, Vector3 position)
    {
        GameObject dispenserObj = At(Child(truck, id), position);
        GameObject item = Child(dispenserObj, id);
        item.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        FoodItem food = item.AddComponent<FoodItem>();
        Set(food, "m_FoodItemId", id);
        Set(food, "m_DefaultDragEndAction", DraggableItem.eDragEndAction.DESTROY);
        Set(dispenserObj.AddComponent<Dispenser>(), "m_ItemToDispense", food);
        dispenserObj.AddComponent<FoodItemProgression>();
        return food;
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

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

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
        go.AddComponent<BoxCollider2D>().size = new Vector2(100, 150);
        Set(slot, "m_DropZone", go.AddComponent<DropZone>());
        PolygonCollider2D polygon = go.AddComponent<PolygonCollider2D>();
        polygon.points = new[] { new Vector2(-50, -75), new Vector2(50, -75), new Vector2(50, 75), new Vector2(-50, 75) };
        Set(slot, "m_Collider", polygon);
        Set(slot, "m_CustomerAnchor", Child(go, "CustomerAnchor").transform);
        Set(slot, "m_ParticleSystem", go.AddComponent<ParticleSystem>());

        GameObject bubbleObj = At(Child(go, "Bubble"), new Vector3(60, 300, 0));
        RequestBubble bubble = bubbleObj.AddComponent<RequestBubble>();
        foreach (string button in new[] { "Grow", "Shrink" })
            Set(bubble, "m_" + button + "Button", Child(bubbleObj, button).AddComponent<UIButton>());
        Set(bubble, "m_TreatAnchor", Child(bubbleObj, "TreatAnchor"));
        Set(bubble, "m_BubbleAnchor", Child(bubbleObj, "BubbleAnchor"));
        Set(bubble, "m_Pulse", bubbleObj.AddComponent<Pulse>());
        Set(bubble, "m_DisappearBounce", Bounce(bubbleObj));
        Set(slot, "m_RequestBubble", bubble);

        GameObject heartsObj = At(Child(go, "Hearts"), new Vector3(-60, 300, 0));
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

    /// <summary>A bounce of one step, then to its end scale.</summary>
    static BouncyScale Bounce(GameObject go)
    {
        BouncyScale bounce = go.AddComponent<BouncyScale>();
        System.Type valueType = typeof(BouncyScale).GetNestedType("BounceValue", System.Reflection.BindingFlags.NonPublic);
        System.Collections.IList values = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(valueType));
        object step = System.Activator.CreateInstance(valueType);
        valueType.GetField("TimeToBounce").SetValue(step, 0.1f);
        valueType.GetField("Scale").SetValue(step, Vector3.one);
        values.Add(step);
        Set(bounce, "m_BounceValues", values);
        Set(bounce, "m_TimeBounceToEnd", 0.1f);
        Set(bounce, "m_ItemToScale", go);
        return bounce;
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
        Frames(2);
    }

    CustomerSlot OccupiedSlot()
    {
        return Get<List<CustomerSlot>>(m_Slots, "m_Slots").Find(s => s.Customer != null);
    }

    /// <summary>The hand of the drag hint: where its path starts and ends, while it plays.</summary>
    static (Vector3 from, Vector3 to) HandPath()
    {
        SinglePathHint hint = Get<SinglePathHint>(SingletonComponent<HintManager>.Instance, "m_PathHint");
        Assert.True(hint.IsPlaying);
        List<Vector3> points = hint.GetComponent<BezierPath>().Points;
        return (points[0], points[points.Count - 1]);
    }

    static string StateOf(InGameFtuxContext context)
    {
        return context.CurrentState == null ? null : context.CurrentState.StateId;
    }

    // ---- jobs ----

    [Fact]
    public void CoreTutorial_WalksThroughEachStepWithOnlyItsDispenser_AndIsSavedOnce()
    {
        Boot();
        EnterLevel(Level("REGULAR", 2, "VANILLA_ICE_CREAM", "STRAWBERRIES", "CHOCOLATE_SAUCE"));
        Seconds(3);
        CustomerSlot slot = OccupiedSlot();
        Assert.NotNull(slot);
        Assert.Equal("HIGHTLIGHT_REQUEST_STATE", StateOf(m_Core));
        Assert.True(m_RequestArrow.IsPlaying);
        Seconds(6);

        // Container: the hand goes from the cones to the prep station; flavours cannot be taken yet
        Assert.Equal("TREAT_CONTAINER_FTUX_STATE", StateOf(m_Core));
        Assert.Equal(CONES.x, HandPath().from.x, 1);
        Drag(VANILLA, PREP);
        Assert.Null(m_Prep.TreatSlot.Item);
        Drag(CONES, PREP);
        TreatContainer cone = m_Prep.TreatSlot.Item as TreatContainer;
        Assert.NotNull(cone);
        Frames(2);

        // Flavour: only vanilla
        Assert.Equal("ICE_CREAM_FLAVOUR_FTUX_STATE", StateOf(m_Core));
        Assert.Equal(VANILLA.x, HandPath().from.x, 1);
        Drag(STRAWBERRY, PREP);
        Assert.Empty(cone.FoodItems);
        Drag(VANILLA, PREP);
        Assert.Equal(new[] { eFoodItemId.VANILLA_ICE_CREAM }, cone.FoodItems);
        Frames(2);

        // Topping, then sauce
        Assert.Equal("SAUCE_AND_TOPPING_FTUX_STATE", StateOf(m_Core));
        Assert.Contains(HandPath().from.x, new[] { TOPPING.x, SAUCE.x });
        Drag(STRAWBERRY, PREP);
        Assert.Single(cone.FoodItems);
        Drag(TOPPING, PREP);
        Frames(2);
        Assert.Equal("SAUCE_AND_TOPPING_FTUX_STATE", StateOf(m_Core));
        Drag(SAUCE, PREP);
        Assert.Equal(3, cone.FoodItems.Count);
        Frames(2);

        // Serve: the hand goes from the treat to the customer
        Assert.Equal("FULFILL_REQUEST_FTUX_STATE", StateOf(m_Core));
        Assert.Equal(PREP.x, HandPath().from.x, 1);
        Drag(PREP, slot.transform.position);
        Frames(3);
        Assert.Null(m_Core.CurrentState);
        Assert.True(SaveManager.Instance.Load(InGameCoreFtuxContext.SAVE_KEY_CORE_FTUX_COMPLETED, false));

        // The next level: no tutorial
        EnterLevel(Level("REGULAR", 1, "VANILLA_ICE_CREAM"));
        Seconds(3);
        Assert.NotNull(OccupiedSlot());
        Assert.Null(m_Core.CurrentState);
    }

    [Fact]
    public void ProgressionTutorial_AfterCoreTutorial_HighlightsHeartsThenStarMeter_AndIsSaved()
    {
        Boot();
        SaveManager.Instance.Save(InGameCoreFtuxContext.SAVE_KEY_CORE_FTUX_COMPLETED, true);
        EnterLevel(Level("REGULAR", 1, "VANILLA_ICE_CREAM"));
        Seconds(3);
        Assert.Null(m_Core.CurrentState);
        CustomerSlot slot = OccupiedSlot();
        Assert.Equal("WAIT_FOR_NEW_REQUEST_STATE", StateOf(m_Progression));

        // The served treat waits on the counter while the hearts are shown, their depletion paused
        Drag(CONES, PREP);
        Drag(VANILLA, PREP);
        Drag(PREP, slot.transform.position);
        Frames(3);
        Assert.True(slot.RequestAwaitingCompletion);
        Assert.Equal("HIGHTLIGHT_HEARTS_STATE", StateOf(m_Progression));
        Assert.True(m_HeartsArrow.IsPlaying);
        Assert.Equal(slot.HeartsWorldPosition, m_HeartsArrow.transform.position);
        Assert.False(m_MeterArrow.IsPlaying);
        float hearts = slot.HeartsRatio;
        Seconds(1);
        Assert.Equal(hearts, slot.HeartsRatio);

        // Then the request completes and the star meter is shown
        Seconds(1.5f);
        Assert.False(slot.RequestAwaitingCompletion);
        Assert.Equal("HIGHTLIGHT_STARMETER_STATE", StateOf(m_Progression));
        Assert.True(m_MeterArrow.IsPlaying);
        Assert.Equal(m_MeterObj.transform.position, m_MeterArrow.transform.position);
        Seconds(2);
        Assert.Null(m_Progression.CurrentState);
        Assert.True(SaveManager.Instance.Load(InGameProgressionFtuxContext.SAVE_KEY_PROGRESSION_FTUX_COMPLETED, false));
    }

    // ---- a soft-serve machine with its tutorial, as the truck prefab of the machine's first level holds it ----

    static readonly Vector3 CUPS = new Vector3(-450, -250, 0), MACHINE = new Vector3(-250, -50, 0), BUTTON = new Vector3(-250, 80, 0);
    TreatApplianceContext m_Machine;
    ApplianceButton m_MachineButton;
    SoftIceCreamFtuxContext m_MachineFtux;

    void BuildSoftMachine(GameObject root, GameObject truck)
    {
        GameObject machineRoot = Child(truck, "SoftMachine");
        m_MachineFtux = machineRoot.AddComponent<SoftIceCreamFtuxContext>();
        Set(m_MachineFtux, "m_TreatType", "SOFT");
        CupDispenser(machineRoot);
        m_Machine = Machine(machineRoot, "Machine", MACHINE, BUTTON, out m_MachineButton);

        // The machine's tutorial
        FtuxState<WaitForNewRequestState>(machineRoot, "WAIT_FOR_NEW_REQUEST_OF_TYPE_STATE", "TREAT_CONTAINER_FTUX_STATE");
        FtuxState<ApplianceTreatContainerFtuxState>(machineRoot, "TREAT_CONTAINER_FTUX_STATE", "APPLIANCE_INGREDIENT_STATE");
        Set(FtuxState<ApplianceIngredientFtuxState>(machineRoot, "APPLIANCE_INGREDIENT_STATE", "APPLIANCE_DISPENSING_FTUX_STATE"), "m_IngredientType", "FLAVOUR");
        FtuxState<StartDispensingFtuxState>(machineRoot, "APPLIANCE_DISPENSING_FTUX_STATE", "APPLIANCE_TO_PREP_AREA_FTUX_STATE");
        FtuxState<ApplianceToPrepAreaFtuxState>(machineRoot, "APPLIANCE_TO_PREP_AREA_FTUX_STATE", "FTUX_COMPLETED_STATE");
        FtuxState<FtuxCompleteState>(machineRoot, "FTUX_COMPLETED_STATE", null);
    }

    /// <summary>The waffle-cup dispenser of the SOFT treat, and the treat's progression on the machines' root.</summary>
    static void CupDispenser(GameObject machineRoot)
    {
        GameObject cups = At(Child(machineRoot, "CupDispenser"), CUPS);
        GameObject cup = Item(cups, "WaffleCup");
        TreatContainer container = cup.AddComponent<TreatContainer>();
        Set(container, "m_TreatType", "SOFT");
        Set(container, "m_NumFlavoursAllowed", 2);
        Set(container, "m_FoodItemId", "WAFFLE_CUP");
        FoodItem.sTreatSpecificSlot cupSlots = new FoodItem.sTreatSpecificSlot(eTreatType.SOFT);
        cupSlots.m_FoodItemSlots.Add(new FoodItemSlot(Child(cup, "Flavour1").transform, eFoodItemType.FLAVOUR));
        cupSlots.m_FoodItemSlots.Add(new FoodItemSlot(Child(cup, "Flavour2").transform, eFoodItemType.FLAVOUR));
        Set(container, "m_ChildSlots", new List<FoodItem.sTreatSpecificSlot> { cupSlots });
        Set(container, "m_DefaultDragEndAction", DraggableItem.eDragEndAction.MOVE_BACK);
        Dispenser cupDispenser = cups.AddComponent<Dispenser>();
        Set(cupDispenser, "m_ItemToDispense", container);
        TreatTypeProgression treat = machineRoot.AddComponent<TreatTypeProgression>();
        Set(treat, "m_TreatType", "SOFT");
        Set(treat, "m_DispenserType", "SOFT");
        Set(treat, "m_TreatDispenser", cupDispenser);
    }

    /// <summary>A soft-serve machine: a drop zone, a cup slot, two flavour slots, its button and its states.</summary>
    static TreatApplianceContext Machine(GameObject parent, string name, Vector3 position, Vector3 buttonPosition, out ApplianceButton applianceButton)
    {
        GameObject machine = At(Child(parent, name), position);
        machine.AddComponent<BoxCollider2D>().size = new Vector2(120, 120);
        TreatApplianceContext context = machine.AddComponent<TreatApplianceContext>();
        Set(context, "m_TreatType", "SOFT");
        Set(context, "m_AcceptedContainerType", "SOFT");
        Set(context, "m_DropZone", machine.AddComponent<DropZone>());
        Set(context, "m_TreatSlot", new FoodItemSlot(Child(machine, "CupAnchor").transform, eFoodItemType.TREAT));
        List<ApplianceItemSlot> ingredients = new List<ApplianceItemSlot>();
        for (int i = 0; i < 2; i++)
        {
            ApplianceItemSlot slot = new ApplianceItemSlot();
            GameObject anchor = Child(machine, "Ingredient" + i);
            anchor.AddComponent<ApplianceSlotHandler>();
            Set(slot, "m_Anchor", anchor.transform);
            Set(slot, "m_AcceptedType", "FLAVOUR");
            ingredients.Add(slot);
        }
        Set(context, "m_IngredientSlots", ingredients);
        GameObject button = At(Child(machine, "Button"), buttonPosition);
        button.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        applianceButton = button.AddComponent<ApplianceButton>();
        Set(MachineState<ApplianceAddContainerState>(machine, "ADDCONTAINER_STATE"), "m_ApplianceButton", applianceButton);
        Set(MachineState<ApplianceAddIngredientsState>(machine, "ADDINGREDIENTS_STATE"), "m_ApplianceButton", applianceButton);
        Set(MachineState<ApplianceWaitForInputState>(machine, "WAITFORINPUT_STATE"), "m_ApplianceButton", applianceButton);
        ApplianceDispensingState dispensing = MachineState<ApplianceDispensingState>(machine, "DISPENSING_STATE");
        Set(dispensing, "m_OverlayLayers", new List<GameObject>());
        Set(dispensing, "m_NextApplianceStateId", "ADDCONTAINER_STATE");
        return context;
    }

    static T MachineState<T>(GameObject machine, string id) where T : ApplianceState
    {
        T state = Child(machine, id).AddComponent<T>();
        state.m_ApplianceStateId = id;
        return state;
    }

    /// <summary>Boots with the core and progression tutorials done and the soft-serve machine earned (its crate opened and shown).</summary>
    void BootWithSoftMachine()
    {
        Boot();
        SaveManager.Instance.Save(InGameCoreFtuxContext.SAVE_KEY_CORE_FTUX_COMPLETED, true);
        SaveManager.Instance.Save(InGameProgressionFtuxContext.SAVE_KEY_PROGRESSION_FTUX_COMPLETED, true);
        SupplyDropRewardInfo crate = AchievementManager.Instance.GetSupplyDropRewardsForCharacter(eCharacterId.STRAWBERRY).Find(r => r.RewardContent.Contains("Soft"));
        crate.Achievement.IsCompleted = true;
        crate.HasBeenRevealed = true;
        m_AddToScene = BuildSoftMachine;
    }

    static void Tap(Vector3 world)
    {
        Camera camera = CameraManager.Instance.MainCamera;
        Input.SetMouse(camera.WorldToScreenPoint(world), true);
        Frames(1);
        Input.SetMouse(camera.WorldToScreenPoint(world), false);
        Frames(2);
    }

    [Fact]
    public void ApplianceTutorial_WalksThroughContainerIngredientsDispensingAndPrepArea_AndIsSaved()
    {
        BootWithSoftMachine();
        EnterLevel(Level("SOFT", 1, "VANILLA_ICE_CREAM", "STRAWBERRY_ICE_CREAM"));
        Seconds(3);
        Assert.NotNull(OccupiedSlot());

        // Container: the hand goes from the cups to the machine; the prep station does not take it
        Assert.Equal("TREAT_CONTAINER_FTUX_STATE", StateOf(m_MachineFtux));
        Assert.Equal((CUPS.x, MACHINE.x), (HandPath().from.x, HandPath().to.x));
        Drag(CUPS, PREP);
        Assert.Null(m_Prep.TreatSlot.Item);
        Drag(CUPS, MACHINE);
        Assert.NotNull(m_Machine.TreatSlot.Item);
        Frames(2);

        // Ingredients: both flavours into the machine
        Assert.Equal("APPLIANCE_INGREDIENT_STATE", StateOf(m_MachineFtux));
        Assert.Contains(HandPath().from.x, new[] { VANILLA.x, STRAWBERRY.x });
        Drag(VANILLA, MACHINE);
        Drag(STRAWBERRY, MACHINE);
        Frames(2);

        // Dispensing: a tapping hand on the machine's button, done when the machine has made the treat
        Assert.Equal("APPLIANCE_DISPENSING_FTUX_STATE", StateOf(m_MachineFtux));
        TapHint tap = Get<TapHint>(SingletonComponent<HintManager>.Instance, "m_HandTapHint");
        Assert.True(tap.IsPlaying);
        Assert.Equal(BUTTON, tap.transform.position);
        Tap(BUTTON);
        Assert.Equal("APPLIANCE_DISPENSING_FTUX_STATE", StateOf(m_MachineFtux));
        Seconds(6);

        // To the prep area: the hand goes from the machine to the prep station
        Assert.Equal("APPLIANCE_TO_PREP_AREA_FTUX_STATE", StateOf(m_MachineFtux));
        TreatContainer treat = m_Machine.TreatSlot.Item as TreatContainer;
        Assert.Equal(2, treat.FoodItems.Count);
        Assert.Equal((MACHINE.x, PREP.x), (HandPath().from.x, HandPath().to.x));
        Drag(MACHINE, PREP);
        Assert.Same(treat, m_Prep.TreatSlot.Item);
        Frames(3);
        Assert.Null(m_MachineFtux.CurrentState);
        Assert.True(SaveManager.Instance.Load(SoftIceCreamFtuxContext.SAVE_KEY_SOFT_ICECREAM_FTUX_COMPLETED, false));
    }

    static readonly Vector3 RIGHT_MACHINE = new Vector3(350, 100, 0), RIGHT_BUTTON = new Vector3(350, 230, 0);

    [Fact]
    public void DoubleAppliance_TapOnDisabledButton_HintsTheOtherAppliance()
    {
        BootWithSoftMachine();
        SaveManager.Instance.Save(SoftIceCreamFtuxContext.SAVE_KEY_SOFT_ICECREAM_FTUX_COMPLETED, true);
        m_AddToScene = (root, truck) =>
        {
            BuildSoftMachine(root, truck);
            TreatApplianceContext right = Machine(m_MachineFtux.gameObject, "RightMachine", RIGHT_MACHINE, RIGHT_BUTTON, out ApplianceButton rightButton);
            DoubleApplianceOnTapHintManager manager = m_MachineFtux.gameObject.AddComponent<DoubleApplianceOnTapHintManager>();
            Set(manager, "m_ApplianceButtonLeft", m_MachineButton);
            Set(manager, "m_ApplianceContextLeft", m_Machine);
            Set(manager, "m_ApplianceButtonRight", rightButton);
            Set(manager, "m_ApplianceContextRight", right);
        };
        EnterLevel(Level("SOFT", 1, "VANILLA_ICE_CREAM", "STRAWBERRY_ICE_CREAM"));
        Seconds(3);
        Assert.Null(m_MachineFtux.CurrentState);

        // The left machine is ready to make the treat; the right one's button is tapped while it has nothing
        Drag(CUPS, MACHINE);
        Drag(VANILLA, MACHINE);
        Drag(STRAWBERRY, MACHINE);
        Frames(2);
        Assert.True(m_MachineButton.IsEnabled);
        PulseTapHint pulse = Get<PulseTapHint>(SingletonComponent<HintManager>.Instance, "m_PulseTapHint");
        ParticleSystem particles = pulse.GetComponentInChildren<ParticleSystem>();
        Assert.False(particles.isPlaying);
        Tap(RIGHT_BUTTON);
        Assert.True(particles.isPlaying);
        Assert.Equal((BUTTON.x, BUTTON.y), (pulse.transform.position.x, pulse.transform.position.y));
    }
}
