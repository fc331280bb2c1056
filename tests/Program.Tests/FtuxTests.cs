// First-time tutorials in the kitchen: the core treat tutorial, the progression tutorial,
// an appliance tutorial and the disabled-appliance tap hint.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FtuxTests : KitchenScene
{
    protected override void TearDown()
    {
        // The tutorial's static switches live across levels: a test that stops mid-tutorial leaves them set.
        HeartController.m_FtuxHeartRestriction = false;
        SlotController.m_MoreThanOneCustomerAllowed = true;
        CustomerHeart.m_IsDepletionPausedForFTUX = false;
    }

    // ---- the kitchen (KitchenScene) with the tutorials ----

    InGameCoreFtuxContext m_Core;
    InGameProgressionFtuxContext m_Progression;
    ArrowHint m_RequestArrow, m_HeartsArrow, m_MeterArrow;

    static readonly Vector3 STRAWBERRY = new Vector3(-50, -150, 0), TOPPING = new Vector3(50, -250, 0), SAUCE = new Vector3(150, -250, 0);

    void Boot(bool voiceovers = true)
    {
        // The highlight voice-overs the game's data holds, a second each (recorded audio: none ships)
        if (voiceovers)
            foreach (string key in new[] { "FTUX_ICECREAM_01_REQUEST", "FTUX_HEARTS_01", "FTUX_HEARTS_02" })
                PlaceVO(key, AudioClip.Create(key, 44100, 1, 44100, false));

        Boot("STRAWBERRY", 0);
        m_AddToTruck = AddCoreItems;
    }

    void EnterLevel(LevelData levelData)
    {
        EnterLevel("STRAWBERRY", 0, levelData);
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

    /// <summary>The core tutorial's items beside the truck's cones and flavours: a vanilla scoop taking a topping and a sauce, strawberry, strawberries and chocolate sauce.</summary>
    void AddCoreItems(GameObject truck)
    {
        GameObject vanilla = truck.transform.Find("VANILLA_ICE_CREAM/VANILLA_ICE_CREAM").gameObject;
        FoodItem.sTreatSpecificSlot slots = new FoodItem.sTreatSpecificSlot(eTreatType.REGULAR);
        foreach (eFoodItemType type in new[] { eFoodItemType.TOPPING, eFoodItemType.SAUCE })
            slots.m_FoodItemSlots.Add(new FoodItemSlot(Child(vanilla, type + "Anchor").transform, type));
        Set(vanilla.GetComponent<FoodItem>(), "m_ChildSlots", new List<FoodItem.sTreatSpecificSlot> { slots });
        Flavour(truck, "STRAWBERRY_ICE_CREAM", STRAWBERRY);
        Flavour(truck, "STRAWBERRIES", TOPPING);
        Flavour(truck, "CHOCOLATE_SAUCE", SAUCE);
    }

    /// <summary>The voice-over handler and the tutorials: each a context with its states as children, chained in the inspector.</summary>
    protected override void AddToScene(GameObject root)
    {
        Child(root, "VO").AddComponent<InGameVoiceOverEventHandler>();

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
        Set(meterState, "m_StarMeterTransform", m_Meter.transform);
        FtuxState<FtuxCompleteState>(progression, "FTUX_COMPLETED_STATE", null);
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

    [Theory]
    [InlineData(true)]
    [InlineData(false)]     // no voiceover asset: each highlight's voiceover ends at once
    public void ProgressionTutorial_AfterCoreTutorial_HighlightsHeartsThenStarMeter_AndIsSaved(bool voiceovers)
    {
        Boot(voiceovers);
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
        Assert.Equal(m_Meter.transform.position, m_MeterArrow.transform.position);
        Seconds(2);
        Assert.Null(m_Progression.CurrentState);
        Assert.True(SaveManager.Instance.Load(InGameProgressionFtuxContext.SAVE_KEY_PROGRESSION_FTUX_COMPLETED, false));
    }

    // ---- a treat's machine (KitchenScene's appliance) with its tutorial on the machine's root, as the truck prefab of its first level holds it ----

    ApplianceFtuxContext m_MachineFtux;

    /// <summary>The machine, its container dispenser's progression and its tutorial: container, one ingredient state per ingredient type, dispensing, to the prep area.</summary>
    void AddMachine(GameObject truck, string treat, System.Type context, string[] ingredientTypes)
    {
        AddCoreItems(truck);
        BuildAppliance(truck, treat, false);
        GameObject machineRoot = m_Appliance.transform.parent.gameObject;
        TreatTypeProgression progression = machineRoot.AddComponent<TreatTypeProgression>();
        Set(progression, "m_TreatType", treat);
        Set(progression, "m_DispenserType", treat);
        Set(progression, "m_TreatDispenser", machineRoot.GetComponentInChildren<TreatContainer>(true).transform.parent.GetComponent<Dispenser>());
        // its ingredients are truck items (what customers' requests are built from), the flavours the truck has already
        foreach (Dispenser ingredient in machineRoot.GetComponentsInChildren<Dispenser>(true))
            if (!(ingredient.ItemToDispense is TreatContainer) && !System.Array.Exists(truck.GetComponentsInChildren<FoodItemProgression>(true), p => p.FoodItemId == ingredient.ItemToDispense.FoodItemId))
                ingredient.gameObject.AddComponent<FoodItemProgression>();
        m_MachineFtux = (ApplianceFtuxContext)machineRoot.AddComponent(context);
        Set(m_MachineFtux, "m_TreatType", treat);
        FtuxState<WaitForNewRequestState>(machineRoot, "WAIT_FOR_NEW_REQUEST_OF_TYPE_STATE", "TREAT_CONTAINER_FTUX_STATE");
        FtuxState<ApplianceTreatContainerFtuxState>(machineRoot, "TREAT_CONTAINER_FTUX_STATE", "APPLIANCE_INGREDIENT_STATE");
        for (int i = 0; i < ingredientTypes.Length; i++)
        {
            string next = i + 1 < ingredientTypes.Length ? INGREDIENT_STATES[i + 1] : "APPLIANCE_DISPENSING_FTUX_STATE";
            ApplianceIngredientFtuxState state = treat == "SNOW_CONE" ? FtuxState<SnowConeApplianceIngredientFtuxState>(machineRoot, INGREDIENT_STATES[i], next)
                : treat == "FRO_YO" ? FtuxState<FrozenYogurtIngredientFtuxState>(machineRoot, INGREDIENT_STATES[i], next)
                : FtuxState<ApplianceIngredientFtuxState>(machineRoot, INGREDIENT_STATES[i], next);
            Set(state, "m_IngredientType", ingredientTypes[i]);
        }
        FtuxState<StartDispensingFtuxState>(machineRoot, "APPLIANCE_DISPENSING_FTUX_STATE", "APPLIANCE_TO_PREP_AREA_FTUX_STATE");
        FtuxState<ApplianceToPrepAreaFtuxState>(machineRoot, "APPLIANCE_TO_PREP_AREA_FTUX_STATE", "FTUX_COMPLETED_STATE");
        FtuxState<FtuxCompleteState>(machineRoot, "FTUX_COMPLETED_STATE", null);
    }

    static readonly string[] INGREDIENT_STATES = { "APPLIANCE_INGREDIENT_STATE", "APPLIANCE_INGREDIENT_2_STATE" };

    void AddSoftMachine(GameObject truck)
    {
        AddMachine(truck, "SOFT", typeof(SoftIceCreamFtuxContext), new[] { "FLAVOUR" });
    }

    /// <summary>Boots with the core and progression tutorials done and the machine in the truck (the soft-serve machine is this character's crate reward: opened and shown).</summary>
    void BootWithMachine(string treat, System.Type context, params string[] ingredientTypes)
    {
        Boot();
        SaveManager.Instance.Save(InGameCoreFtuxContext.SAVE_KEY_CORE_FTUX_COMPLETED, true);
        SaveManager.Instance.Save(InGameProgressionFtuxContext.SAVE_KEY_PROGRESSION_FTUX_COMPLETED, true);
        SupplyDropRewardInfo crate = AchievementManager.Instance.GetSupplyDropRewardsForCharacter(eCharacterId.STRAWBERRY).Find(r => r.RewardContent.Contains("Soft"));
        crate.Achievement.IsCompleted = crate.HasBeenRevealed = treat == "SOFT";
        m_AddToTruck = truck => AddMachine(truck, treat, context, ingredientTypes);
    }

    void BootWithSoftMachine()
    {
        BootWithMachine("SOFT", typeof(SoftIceCreamFtuxContext), "FLAVOUR");
    }

    [Theory]
    [InlineData("SOFT", typeof(SoftIceCreamFtuxContext), "SoftIceCreamFtuxIsCompleted", new[] { "FLAVOUR" }, new[] { "VANILLA_ICE_CREAM", "STRAWBERRY_ICE_CREAM" })]
    [InlineData("MILKSHAKE", typeof(MilkshakeFtuxContext), "MilkshakeFtuxIsCompleted", new[] { "MILK", "FLAVOUR" }, new[] { "MILK", "ORANGE_DREAMSICLE_ICE_CREAM" })]
    [InlineData("SMOOTHIE", typeof(SmoothieFtuxContext), "SmoothieFtuxIsCompleted", new[] { "FRUIT_SLICE" }, new[] { "MANGO_SLICES", "KIWI_SLICES" })]
    [InlineData("SNOW_CONE", typeof(SnowConeFtuxContext), "SnowFtuxIsCompleted", new[] { "CRUSHED_ICE" }, new[] { "CRUSHED_ICE" })]
    [InlineData("FRO_YO", typeof(FrozenYogurtFtuxContext), "FrozenYogurtFtuxIsCompleted", new[] { "YOGURT", "FRUIT_SLICE" }, new[] { "YOGURT_MANGO_SLICES" })]
    [InlineData("BANANA_SPLIT", typeof(BananaSplitFtuxContext), "BananaSplitFtuxIsCompleted", new[] { "SPLIT_BANANA" }, new[] { "SPLIT_BANANA" })]
    public void ApplianceTutorial_WalksThroughContainerIngredientsDispensingAndPrepArea_AndIsSaved(string treat, System.Type context, string saveKey, string[] ingredientTypes, string[] treatItems)
    {
        BootWithMachine(treat, context, ingredientTypes);
        EnterLevel(Level(treat, 1, treatItems));
        Seconds(3);
        Assert.NotNull(OccupiedSlot());

        // Container: the hand goes from the containers to the machine; the prep station does not take it
        Assert.Equal("TREAT_CONTAINER_FTUX_STATE", StateOf(m_MachineFtux));
        Assert.Equal((CONTAINERS.x, MACHINE.x), (HandPath().from.x, HandPath().to.x));
        Drag(CONTAINERS, PREP);
        Assert.Null(m_Prep.TreatSlot.Item);
        Drag(CONTAINERS, MACHINE);
        Assert.NotNull(m_Appliance.TreatSlot.Item);
        Frames(2);

        // Ingredients: each into the machine, in its type's state (the snow cone's ice in three loads)
        for (int i = 0; i < m_IngredientDrags.Count; i++)
        {
            Assert.Equal(INGREDIENT_STATES[ingredientTypes.Length == m_IngredientDrags.Count ? i : 0], StateOf(m_MachineFtux));
            Assert.Contains(HandPath().from.x, new[] { INGREDIENT_1.x, VANILLA.x, STRAWBERRY.x });
            Drag(m_IngredientDrags[i], MACHINE);
            Seconds(2.5f); // a milk pour ends
        }

        // Dispensing: a tapping hand on the machine's button, done when the machine has made the treat
        Assert.Equal("APPLIANCE_DISPENSING_FTUX_STATE", StateOf(m_MachineFtux));
        TapHint tap = Get<TapHint>(SingletonComponent<HintManager>.Instance, "m_HandTapHint");
        Assert.True(tap.IsPlaying);
        Assert.InRange(Vector3.Distance(MACHINE_BUTTON, tap.transform.position), 0f, 1f); // a handle wiggles while it hints
        Tap(MACHINE_BUTTON);
        Assert.Equal("APPLIANCE_DISPENSING_FTUX_STATE", StateOf(m_MachineFtux));
        Seconds(6);

        // To the prep area: the hand goes from the machine to the prep station
        Assert.Equal("APPLIANCE_TO_PREP_AREA_FTUX_STATE", StateOf(m_MachineFtux));
        TreatContainer container = m_Appliance.TreatSlot.Item as TreatContainer;
        Assert.Equal(treatItems, container.FoodItems.ConvertAll(id => (string)id));
        Assert.Equal((MACHINE.x, PREP.x), (HandPath().from.x, HandPath().to.x));
        Drag(MACHINE, PREP);
        Assert.Same(container, m_Prep.TreatSlot.Item);
        Frames(3);
        Assert.Null(m_MachineFtux.CurrentState);
        Assert.True(SaveManager.Instance.Load(saveKey, false));
    }

    static readonly Vector3 RIGHT_SHIFT = new Vector3(600, 120, 0);

    [Fact]
    public void DoubleAppliance_TapOnDisabledButton_HintsTheOtherAppliance()
    {
        BootWithSoftMachine();
        SaveManager.Instance.Save(SoftIceCreamFtuxContext.SAVE_KEY_SOFT_ICECREAM_FTUX_COMPLETED, true);
        TreatApplianceContext left = null;
        ApplianceButton leftButton = null;
        m_AddToTruck = truck =>
        {
            AddSoftMachine(truck);
            left = m_Appliance;
            leftButton = m_ApplianceButton;
            // a second machine beside it, under the same root
            BuildAppliance(truck, "SOFT", false);
            Transform rightRoot = m_Appliance.transform.parent;
            rightRoot.SetParent(m_MachineFtux.transform, false);
            rightRoot.position += RIGHT_SHIFT;
            DoubleApplianceOnTapHintManager manager = m_MachineFtux.gameObject.AddComponent<DoubleApplianceOnTapHintManager>();
            Set(manager, "m_ApplianceButtonLeft", leftButton);
            Set(manager, "m_ApplianceContextLeft", left);
            Set(manager, "m_ApplianceButtonRight", m_ApplianceButton);
            Set(manager, "m_ApplianceContextRight", m_Appliance);
        };
        EnterLevel(Level("SOFT", 1, "VANILLA_ICE_CREAM", "STRAWBERRY_ICE_CREAM"));
        Seconds(3);
        Assert.Null(m_MachineFtux.CurrentState);

        // The left machine is ready to make the treat; the right one's button is tapped while it has nothing
        Drag(CONTAINERS, MACHINE);
        Drag(INGREDIENT_1, MACHINE);
        Drag(INGREDIENT_2, MACHINE);
        Frames(2);
        Assert.True(leftButton.IsEnabled);
        PulseTapHint pulse = Get<PulseTapHint>(SingletonComponent<HintManager>.Instance, "m_PulseTapHint");
        ParticleSystem particles = pulse.GetComponentInChildren<ParticleSystem>();
        Assert.False(particles.isPlaying);
        Tap(MACHINE_BUTTON + RIGHT_SHIFT);
        Assert.True(particles.isPlaying);
        Assert.Equal((MACHINE_BUTTON.x, MACHINE_BUTTON.y), (pulse.transform.position.x, pulse.transform.position.y));
    }
}
