// The in-game kitchen as the InGame scene holds it, filled from sceneLoaded: the truck (cone dispenser, flavours, prep station, trash),
// the star meter, customers and their slots, and the pause popup; with the drag and tap gestures through TouchManager. Shared by the kitchen tests.
using System.Collections;
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Base of the kitchen tests: boots the app, fills the InGame scene (and the pause popup) when it loads and enters a level.</summary>
public abstract class KitchenScene : World, System.IDisposable
{
    void System.IDisposable.Dispose()
    {
        SceneManager.sceneLoaded -= FillScene;
        SceneManager.sceneLoaded -= FillPausePopup;
        TearDown();
        Dispose();
    }

    /// <summary>What a test class undoes after each test, besides the world (statics the game keeps across levels).</summary>
    protected virtual void TearDown() { }

    /// <summary>More scene content (tutorials, handlers), added to the InGame scene's root after the kitchen.</summary>
    protected virtual void AddToScene(GameObject root) { }

    // ---- the kitchen as the InGame scene holds it ----

    protected InGameView m_View;
    protected CustomerManager m_Customers;
    protected SlotController m_Slots;
    protected RequestProgressionMeter m_Meter;
    protected UIButton m_PauseButton;

    /// <summary>Starts the app as the Player does, fills the InGame scene when it loads and enters the level.</summary>
    protected LevelDefinition StartLevel(string character, int levelIndex, LevelData levelData = null)
    {
        Boot(character, levelIndex);
        return EnterLevel(character, levelIndex, levelData);
    }

    protected void Boot(string character, int levelIndex)
    {
        new GameObject("AppLauncher").AddComponent<AppLauncher>();
        Frames(3);
        CameraManager.Instance.MainCamera.orthographicSize = 384f;
        CameraManager.Instance.GUICamera.orthographicSize = 384f;
        Set(CircleTransitionManager.Instance, "m_Overlay", new GameObject("Overlay"));
        // The level's opening dialogue has been seen (the cutscene is another view's job)
        AchievementManager.Instance.SaveDialogueCutscene((eCharacterId)character, "Level" + (levelIndex + 1));
    }

    protected LevelDefinition EnterLevel(string character, int levelIndex, LevelData levelData)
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

    protected void FillScene(Scene scene, LoadSceneMode mode)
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

        AddToScene(root);
        SceneManager.MoveGameObjectToScene(root, scene);
        root.SetActive(true);
    }

    /// <summary>More truck content (an appliance with its dispensers), added as the truck prefab would hold it.</summary>
    protected System.Action<GameObject> m_AddToTruck;
    protected PrepStation m_Prep;
    protected Trash m_Trash;
    protected static readonly Vector3 CONES = new Vector3(-300, -250, 0), VANILLA = new Vector3(-150, -250, 0), CHOCOLATE = new Vector3(-50, -250, 0),
        PREP = new Vector3(100, -100, 0), PAUSE = new Vector3(450, 330, 0), TRASH = new Vector3(300, -250, 0), SLOTS = new Vector3(0, 200, 0);

    /// <summary>The REGULAR treat's cone dispenser, vanilla and chocolate (a crate reward) flavours, a prep station and the trash.</summary>
    protected void BuildTruck(GameObject truck)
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

        if (m_AddToTruck != null) m_AddToTruck(truck);
    }

    protected static void Flavour(GameObject truck, string id, Vector3 position)
    {
        Ingredient(truck, id, position).gameObject.AddComponent<FoodItemProgression>();
    }

    /// <summary>A dispenser of the food item (gone when dropped nowhere).</summary>
    protected static Dispenser Ingredient(GameObject parent, string id, Vector3 position)
    {
        GameObject dispenserObj = At(Child(parent, id), position);
        GameObject item = Child(dispenserObj, id);
        item.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        FoodItem food = item.AddComponent<FoodItem>();
        Set(food, "m_FoodItemId", id);
        Set(food, "m_DefaultDragEndAction", DraggableItem.eDragEndAction.DESTROY);
        Dispenser dispenser = dispenserObj.AddComponent<Dispenser>();
        Set(dispenser, "m_ItemToDispense", food);
        dispenserObj.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        Set(dispenser, "m_Collider", dispenserObj.GetComponent<BoxCollider2D>());
        return dispenser;
    }

    protected static GameObject Item(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        go.AddComponent<DropZone>();
        return go;
    }

    protected static GameObject At(GameObject go, Vector3 position)
    {
        go.transform.position = position;
        return go;
    }

    protected static ProgressionMarker Marker(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        ProgressionMarker marker = go.AddComponent<ProgressionMarker>();
        Set(marker, "m_OnComplete", Child(go, "Star"));
        Set(marker, "m_BurstParticle", go.AddComponent<ParticleSystem>());
        return marker;
    }

    /// <summary>A bounce of one step, then to its end scale.</summary>
    protected static BouncyScale Bounce(GameObject go)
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
    protected static Customer CustomerTemplate(GameObject parent, string name)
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

    protected static CustomerSlot SlotTemplate(GameObject parent)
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


    /// <summary>A one-customer level asking for a vanilla cone, as the level data would give it.</summary>
    protected static LevelData OneCustomerLevel(bool specialEvent, int minHearts, float heartDepletionTime)
    {
        string json = "{\"L\":{\"Level ID\":\"TEST_1\",\"3 STARS\":60,\"SPECIAL EVENT\":" + (specialEvent ? "true" : "false")
            + ",\"waves\":[{\"Wave ID\":\"TEST_1_WAVE_1\",\"Max Customers\":1,\"Customers\":[{\"Customer\":\"CUSTOMER_01\",\"Min Hearts\":" + minHearts
            + ",\"Heart Depletion Time\":" + heartDepletionTime + ",\"Delay\":0,\"Treat Type\":\"REGULAR\",\"Requests\":[\"VANILLA_ICE_CREAM\"]}]}]}}";
        TelraTia.JsonUtilities.JSONFile file = ScriptableObject.CreateInstance<TelraTia.JsonUtilities.JSONFile>();
        file.ParseFromString(json);
        return new LevelData(eCharacterId.STRAWBERRY, file.GetObjectValue("L", null), "");
    }

    protected CustomerSlot OccupiedSlot()
    {
        return Get<List<CustomerSlot>>(m_Slots, "m_Slots").Find(s => s.Customer != null);
    }

    protected static readonly Vector3 POPUP_PLAY = new Vector3(-100, 0, 0), POPUP_RESTART = new Vector3(0, 0, 0), POPUP_SUBMAP = new Vector3(100, 0, 0);
    protected Vector3 m_PopupPlay = POPUP_PLAY, m_PopupRestart = POPUP_RESTART, m_PopupSubMap = POPUP_SUBMAP;

    protected void FillPausePopup(Scene scene, LoadSceneMode mode)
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

    protected static T PopupButton<T>(GameObject root, string name, Vector3 position) where T : UIButton
    {
        GameObject go = At(Child(root, name), position);
        go.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
        T button = go.AddComponent<T>();
        button.m_TouchPriority = TouchHandler.Priority.High;
        return button;
    }

    // ---- a treat's appliance, as its truck prefab holds it ----

    protected static readonly Vector3 MACHINE = new Vector3(-250, 0, 0), MACHINE_BUTTON = new Vector3(-250, 110, 0),
        CONTAINERS = new Vector3(-450, -100, 0), INGREDIENT_1 = new Vector3(-450, 60, 0), INGREDIENT_2 = new Vector3(-450, 200, 0);

    protected TreatApplianceContext m_Appliance;
    protected ApplianceButton m_ApplianceButton;
    protected ApplianceHatchController m_Hatch;
    protected GameObject m_ReadyLight;
    /// <summary>Where the ingredients are dragged from, one drag each, to fill the appliance.</summary>
    protected List<Vector3> m_IngredientDrags;
    /// <summary>How far the slot handlers' dispensing visual has gone, 0 to 1.</summary>
    protected System.Func<float> m_DispensingVisual;

    /// <summary>
    /// The machine of a treat (SOFT, MILKSHAKE, SMOOTHIE, SNOW_CONE, FRO_YO, BANANA_SPLIT): a drop zone with the container slot,
    /// its ingredient slots and their handlers, the button or handle, the hatch and the four states;
    /// beside it, the dispensers of its containers and ingredients.
    /// </summary>
    protected void BuildAppliance(GameObject truck, string treat, bool upgraded)
    {
        GameObject root = Child(truck, treat + "_Appliance");
        GameObject machine = At(Child(root, "Machine"), MACHINE);
        machine.AddComponent<BoxCollider2D>().size = new Vector2(120, 120);
        m_Appliance = treat == "FRO_YO" ? machine.AddComponent<FrozenYogurtApplianceContext>() : machine.AddComponent<TreatApplianceContext>();
        Set(m_Appliance, "m_TreatType", treat);
        Set(m_Appliance, "m_AcceptedContainerType", treat);
        Set(m_Appliance, "m_IsUpgraded", upgraded);
        Set(m_Appliance, "m_DropZone", machine.AddComponent<DropZone>());
        Set(m_Appliance, "m_TreatSlot", new FoodItemSlot(Child(machine, "ContainerAnchor").transform, eFoodItemType.TREAT));
        List<ApplianceItemSlot> slots = new List<ApplianceItemSlot>();
        Set(m_Appliance, "m_IngredientSlots", slots);
        m_IngredientDrags = new List<Vector3> { INGREDIENT_1, INGREDIENT_2 };
        GameObject buttonAnchor = At(Child(machine, "ButtonAnchor"), MACHINE_BUTTON);
        ApplianceDispensingState dispensing;

        switch (treat)
        {
            case "SOFT":
            {
                Container<TreatContainer>(root, treat, "WAFFLE_CUP", 2, "FLAVOUR", "FLAVOUR");
                Ingredient(root, "VANILLA_ICE_CREAM", INGREDIENT_1);
                Ingredient(root, "STRAWBERRY_ICE_CREAM", INGREDIENT_2);
                SoftIceCreamSlotHandler first = SoftServe(Slot<SoftIceCreamSlotHandler>(machine, slots, "FLAVOUR"), true);
                SoftServe(Slot<SoftIceCreamSlotHandler>(machine, slots, "FLAVOUR"), false);
                Transform final = Get<GameObject>(first, "m_FinalAsset").transform;
                m_DispensingVisual = () => final.localScale.x;
                m_ApplianceButton = Button<RotatingApplianceHandle>(buttonAnchor);
                dispensing = State<ApplianceDispensingState>(machine);
                m_Hatch = Hatch<ApplianceHatchController>(machine);
                break;
            }
            case "MILKSHAKE":
            {
                Container<TreatContainer>(root, treat, "MILKSHAKE_GLASS", 1, "MILK", "FLAVOUR");
                Ingredient(root, "MILK", INGREDIENT_1);
                Ingredient(root, "ORANGE_DREAMSICLE_ICE_CREAM", INGREDIENT_2);
                MilkshakeMilkSlotHandler milk = Slot<MilkshakeMilkSlotHandler>(machine, slots, "MILK");
                Set(milk, "m_MilkAsset", Child(milk.gameObject, "Milk").AddComponent<MeshRenderer>());
                Set(milk, "m_MilkMask", Child(milk.gameObject, "MilkMask").transform);
                GameObject jug = Child(milk.gameObject, "Jug");
                Child(jug, "JugSprite").AddComponent<MeshRenderer>();
                Set(milk, "m_MilkContainer", jug.transform);
                Set(milk, "m_MilkParticles", Particles(jug, "Pour"));
                MilkshakeFlavourSlotHandler flavour = Slot<MilkshakeFlavourSlotHandler>(machine, slots, "FLAVOUR");
                Set(flavour, "m_FlavourAnchor", Child(machine, "GlassFlavour").transform);
                GameObject uiButton = Child(buttonAnchor, "UIButton");
                m_ApplianceButton = Button<UIApplianceButton>(buttonAnchor);
                uiButton.transform.SetParent(m_ApplianceButton.transform, false);
                uiButton.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
                uiButton.AddComponent<UIButton>();
                Set(m_ApplianceButton, "m_LightAsset", Sprite(Child(m_ApplianceButton.gameObject, "Light")));
                dispensing = State<BlendingDispensingState>(machine);
                Set(dispensing, "m_Paddle", Child(machine, "Paddle").transform);
                Set(dispensing, "m_PaddleUpPosition", 60f);
                Set(dispensing, "m_PaddleBlendingPosition", 0f);
                ParticleSystem blend = Particles(machine, "Blend");
                Set(dispensing, "m_Particles", new List<ParticleSystem> { blend });
                m_DispensingVisual = () => blend.GetComponent<Renderer>().sharedMaterial.GetFloat("_Ratio");
                m_Hatch = Hatch<SlidingHatchController>(machine);
                break;
            }
            case "SMOOTHIE":
            {
                Container<SmoothieContainer>(root, treat, "SMOOTHIE_GLASS", 0, "FRUIT_SLICE", "FRUIT_SLICE", "FRUIT_SLICE");
                Ingredient(root, "MANGO_SLICES", INGREDIENT_1);
                Ingredient(root, "KIWI_SLICES", INGREDIENT_2);
                Transform fruit = null;
                for (int i = 0; i < 2; i++)
                {
                    SmoothieSlotHandler slot = Slot<SmoothieSlotHandler>(machine, slots, "FRUIT_SLICE");
                    foreach (string icon in new[] { "MANGO_SLICES", "KIWI_SLICES" }) Child(slot.gameObject, icon).AddComponent<SpriteRenderer>();
                    GameObject visual = Child(machine, "Smoothie" + i);
                    visual.AddComponent<MeshFilter>();
                    Set(slot, "m_SmoothieVisual", visual.AddComponent<MeshRenderer>());
                    fruit = Child(machine, "Fruit" + i).transform;
                    fruit.gameObject.AddComponent<ShakeAnimation>();
                    Set(slot, "m_DispensingAnimAnchor", fruit);
                    Set(slot, "m_Particles", Particles(machine, "Juice" + i));
                    Set(slot, "m_UpperClipLimit", At(Child(visual, "Upper"), MACHINE + new Vector3(0, 50, 0)).transform);
                    Set(slot, "m_LowerClipLimit", At(Child(visual, "Lower"), MACHINE - new Vector3(0, 50, 0)).transform);
                    Set(slot, "m_CurrentClipLimit", Child(visual, "Current").transform);
                }
                m_DispensingVisual = () => 1f - fruit.localScale.x;
                m_ApplianceButton = Button<ApplianceButton>(buttonAnchor);
                dispensing = State<BlendingDispensingState>(machine);
                Set(dispensing, "m_Particles", new List<ParticleSystem> { Particles(machine, "Blend") });
                m_Hatch = Hatch<ApplianceHatchController>(machine);
                break;
            }
            case "SNOW_CONE":
            {
                Container<TreatContainer>(root, treat, "SNOW_CUP", 0, "CRUSHED_ICE", "SAUCE");
                Ingredient(root, "CRUSHED_ICE", INGREDIENT_1);
                m_IngredientDrags = new List<Vector3> { INGREDIENT_1, INGREDIENT_1, INGREDIENT_1 };
                SnowConeSlotHandler ice = Slot<SnowConeSlotHandler>(machine, slots, "CRUSHED_ICE");
                Set(ice, "m_LoadedIngredientStates", new List<GameObject> { Child(ice.gameObject, "Load1"), Child(ice.gameObject, "Load2"), Child(ice.gameObject, "Load3") });
                Transform block = Child(ice.gameObject, "IceBlock").transform;
                block.gameObject.AddComponent<ShakeAnimation>();
                Set(ice, "m_DispensingAnimAnchor", block);
                m_DispensingVisual = () => 1f - block.localScale.x;
                m_ApplianceButton = Button<SlidingApplianceHandle>(buttonAnchor);
                Set(m_ApplianceButton, "m_TargetPosition", new Vector3(0, -20, 0));
                dispensing = State<ApplianceDispensingState>(machine);
                m_Hatch = Hatch<SlidingHatchController>(machine);
                break;
            }
            case "FRO_YO":
            {
                Container<FrozenYogurtContainer>(root, treat, "FRO_YO_CUP", 0, "YOGURT", "TOPPING");
                Ingredient(root, "YOGURT", INGREDIENT_1);
                Ingredient(root, "MANGO_SLICES", INGREDIENT_2);
                Transform final = null;
                foreach (string type in new[] { "YOGURT", "FRUIT_SLICE" })
                {
                    FrozenYogurtSlotHandler slot = Slot<FrozenYogurtSlotHandler>(machine, slots, type);
                    Set(slot, "m_SlotIcons", new Renderer[] { Child(slot.gameObject, "YOGURT").AddComponent<SpriteRenderer>(), Child(slot.gameObject, "MANGO_SLICES").AddComponent<SpriteRenderer>() });
                    final = final ?? Child(slot.gameObject, "Final").transform;
                    if (type == "YOGURT") Set(slot, "m_FinalAsset", final.gameObject);
                }
                m_DispensingVisual = () => final.localScale.x;
                m_ApplianceButton = Button<RotatingApplianceHandle>(buttonAnchor);
                dispensing = State<ParticleAnimationDispensingState>(machine);
                Set(dispensing, "m_FinishedProductAnchor", Child(machine, "Product").transform);
                Set(dispensing, "m_Mask", Child(machine, "Mask"));
                Set(dispensing, "m_ProcessedIngredients", new List<ParticleSystem> { Particles(machine, "Swirl") });
                Set(dispensing, "m_HiddenPosition", new Vector3(0, -40, 0));
                m_Hatch = Hatch<ApplianceHatchController>(machine);
                break;
            }
            default: // BANANA_SPLIT
            {
                Container<BananaSplitContainer>(root, treat, "BANANA_SPLIT_CUP", 2, "SPLIT_BANANA", "FLAVOUR", "FLAVOUR", "SAUCE");
                Ingredient(root, "SPLIT_BANANA", INGREDIENT_1);
                m_IngredientDrags = new List<Vector3> { INGREDIENT_1 };
                BananaSplitSlotHandler banana = Slot<BananaSplitSlotHandler>(machine, slots, "SPLIT_BANANA");
                Transform movement = Child(banana.gameObject, "Movement").transform;
                Set(banana, "m_MovementAnchor", movement);
                Set(banana, "m_RotationAnchor", Child(movement.gameObject, "Rotation").transform);
                m_DispensingVisual = () => movement.localPosition.y / -272.5f;
                m_ApplianceButton = Button<ApplianceButton>(buttonAnchor);
                dispensing = State<ApplianceDispensingState>(machine);
                m_Hatch = Hatch<SlidingHatchController>(machine);
                break;
            }
        }

        // The states, in the machine's order: container, ingredients, button, dispensing
        Set(State<ApplianceAddContainerState>(machine), "m_ApplianceButton", m_ApplianceButton);
        ApplianceAddIngredientsState ingredients = State<ApplianceAddIngredientsState>(machine);
        Set(ingredients, "m_ApplianceButton", m_ApplianceButton);
        Set(ingredients, "m_Hatch", m_Hatch);
        TreatApplianceWaitForInputState waiting = State<TreatApplianceWaitForInputState>(machine);
        Set(waiting, "m_ApplianceButton", m_ApplianceButton);
        m_ReadyLight = Child(machine, "ReadyLight");
        Set(waiting, "m_ReadyToDispenseLightAsset", m_ReadyLight);
        machine.transform.Find("DISPENSING_STATE").SetAsLastSibling();
        Set(dispensing, "m_OverlayLayers", new List<GameObject> { Child(machine, "Overlay") });
        Set(dispensing, "m_DispensingLightAsset", Child(machine, "DispensingLight"));
        Set(dispensing, "m_FinishedLightAsset", Child(machine, "FinishedLight"));
        Set(dispensing, "m_NextApplianceStateId", "ADDCONTAINER_STATE");
    }

    static readonly Dictionary<System.Type, string> STATE_IDS = new Dictionary<System.Type, string>
    {
        { typeof(ApplianceAddContainerState), "ADDCONTAINER_STATE" }, { typeof(ApplianceAddIngredientsState), "ADDINGREDIENTS_STATE" },
        { typeof(TreatApplianceWaitForInputState), "WAITFORINPUT_STATE" },
    };

    static T State<T>(GameObject machine) where T : ApplianceState
    {
        string id;
        if (!STATE_IDS.TryGetValue(typeof(T), out id)) id = "DISPENSING_STATE";
        T state = Child(machine, id).AddComponent<T>();
        state.m_ApplianceStateId = id;
        return state;
    }

    /// <summary>An ingredient slot whose anchor holds its handler.</summary>
    static T Slot<T>(GameObject machine, List<ApplianceItemSlot> slots, string acceptedType) where T : ApplianceSlotHandler
    {
        GameObject anchor = Child(machine, "Ingredient" + slots.Count);
        anchor.transform.localPosition = new Vector3(slots.Count == 0 ? -40 : 40, -40, 0);
        ApplianceItemSlot slot = new ApplianceItemSlot();
        Set(slot, "m_Anchor", anchor.transform);
        Set(slot, "m_AcceptedType", acceptedType);
        slots.Add(slot);
        return anchor.AddComponent<T>();
    }

    static T Button<T>(GameObject anchor) where T : ApplianceButton
    {
        GameObject go = Child(anchor, "Button");
        go.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
        return go.AddComponent<T>();
    }

    /// <summary>A hatch shown closed, fading to its open sprite (and sliding, for a sliding hatch).</summary>
    static T Hatch<T>(GameObject machine) where T : ApplianceHatchController
    {
        GameObject go = Child(machine, "Hatch");
        T hatch = go.AddComponent<T>();
        Set(hatch, "m_OnOpenRenderers", new List<Renderer> { Child(go, "Open").AddComponent<SpriteRenderer>() });
        Set(hatch, "m_OnClosedRenderers", new List<Renderer> { Child(go, "Closed").AddComponent<SpriteRenderer>() });
        Set(hatch, "m_OpeningFadeRenderers", new List<Renderer> { Child(go, "FadeIn").AddComponent<SpriteRenderer>() });
        if (hatch is SlidingHatchController)
        {
            SlidingHatchController.SlidingAnchor door = new SlidingHatchController.SlidingAnchor();
            Set(door, "m_Anchor", Child(go, "Door").transform);
            Set(door, "m_OpenOffset", new Vector3(0, 30, 0));
            Set(hatch, "m_SlidingAnchors", new List<SlidingHatchController.SlidingAnchor> { door });
        }
        return hatch;
    }

    /// <summary>The soft-serve visuals of a flavour slot: the swirl clipped between its limits, chip bits and the final asset growing in the cup.</summary>
    static SoftIceCreamSlotHandler SoftServe(SoftIceCreamSlotHandler slot, bool withWave)
    {
        GameObject go = slot.gameObject;
        GameObject swirl = Child(go, "Swirl");
        swirl.AddComponent<MeshFilter>();
        Set(slot, "m_IceCreamVisual", swirl.AddComponent<MeshRenderer>());
        Set(slot, "m_UpperClipLimit", At(Child(go, "Upper"), go.transform.position + new Vector3(0, 60, 0)).transform);
        Set(slot, "m_LowerClipLimit", Child(go, "Lower").transform);
        Set(slot, "m_InitialPosition", At(Child(go, "Start"), go.transform.position + new Vector3(0, 40, 0)).transform);
        Set(slot, "m_GlassChipits", Child(go, "GlassChips").AddComponent<AlriLix>());
        Set(slot, "m_ConeChipits", Child(go, "ConeChips").AddComponent<AlriLix>());
        Set(slot, "m_FinalAsset", Child(go, "Final"));
        if (withWave)
        {
            GameObject waveObj = Child(go, "Wave");
            WaveDispensingAnimation wave = waveObj.AddComponent<WaveDispensingAnimation>();
            GameObject stream = Child(waveObj, "Stream");
            stream.AddComponent<MeshFilter>();
            Set(wave, "m_Renderer", stream.AddComponent<MeshRenderer>());
            foreach (string anchor in new[] { "Top", "Bottom", "TopClip", "BottomClip" }) Set(wave, "m_" + anchor + "Anchor", Child(waveObj, anchor).transform);
            Set(wave, "m_FallSpeed", 200f);
            Set(slot, "m_WaveAnimation", wave);
            Set(slot, "m_RatioToStopAnimation", 0.9f);
        }
        return slot;
    }

    /// <summary>The treat's container dispenser: an empty container (its sprite, a drop zone for toppings) with child slots of the given types.</summary>
    static T Container<T>(GameObject root, string treat, string id, int flavours, params string[] slotTypes) where T : TreatContainer
    {
        GameObject dispenserObj = At(Child(root, id + "_Dispenser"), CONTAINERS);
        GameObject item = Item(dispenserObj, id);
        Sprite(Child(item, "Visual"));
        T container = item.AddComponent<T>();
        Set(container, "m_TreatType", treat);
        Set(container, "m_NumFlavoursAllowed", flavours);
        Set(container, "m_FoodItemId", id);
        FoodItem.sTreatSpecificSlot childSlots = new FoodItem.sTreatSpecificSlot(treat);
        for (int i = 0; i < slotTypes.Length; i++)
            childSlots.m_FoodItemSlots.Add(new FoodItemSlot(Child(item, slotTypes[i] + i).transform, slotTypes[i]));
        Set(container, "m_ChildSlots", new List<FoodItem.sTreatSpecificSlot> { childSlots });
        Set(container, "m_DefaultDragEndAction", DraggableItem.eDragEndAction.MOVE_BACK);
        Set(dispenserObj.AddComponent<Dispenser>(), "m_ItemToDispense", container);
        return container;
    }

    /// <summary>A 40 x 40 sprite drawn as a mesh (what touch colliders are fitted to).</summary>
    static MeshRenderer Sprite(GameObject go)
    {
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(40, 40, 0)) };
        return go.AddComponent<MeshRenderer>();
    }

    /// <summary>A particle system with its renderer, drawn with the colour-ramp slider material.</summary>
    static ParticleSystem Particles(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("Landano Studios/Color Ramp Alpha Color Slider"));
        return go.AddComponent<ParticleSystem>();
    }
}
