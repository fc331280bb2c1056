// The creativity lab: build the counter, locked tiles, plate a treat, call a customer who eats it, leave the lab.
using System.Collections.Generic;
using System.IO;
using TruckLayoutBuilder;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LabTests : World
{
    // ---- the lab as the CreativityLab scene holds it ----

    CreativityLabView m_View;
    CreativityLabContext m_Context;
    CreativityLabCustomerManager m_Customers;
    ConveyorBelt m_Belt;
    CreativityLabChain m_Chain;
    UIButton m_Home;
    Transform m_Counter;
    GameObject m_ScrollTarget;
    readonly List<PlateScrollDataItem> m_Plates = new List<PlateScrollDataItem>();

    static readonly Vector3 SCROLLER = new Vector3(-450, 0, 0), COUNTER = new Vector3(150, -150, 0), BELT = new Vector3(0, 250, 0);

    bool m_Started;

    /// <summary>Starts the app as the Player does (once) and opens the lab through the flow, filling its scene when it loads.</summary>
    void OpenLab(Dictionary<string, object> parameters = null)
    {
        if (!m_Started)
        {
            m_Started = true;
            new GameObject("AppLauncher").AddComponent<AppLauncher>();
            Frames(3);
            CameraManager.Instance.MainCamera.orthographicSize = 384f;
            CameraManager.Instance.GUICamera.orthographicSize = 384f;
            Set(CircleTransitionManager.Instance, "m_Overlay", new GameObject("Overlay"));
        }
        SceneManager.sceneLoaded += FillScene;
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_CREATIVITY_LAB", parameters ?? new Dictionary<string, object>()));
        Frames(5);
        SceneManager.sceneLoaded -= FillScene;
        Seconds(3);
    }

    void FillScene(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "CreativityLab") return;
        GameObject root = new GameObject("CreativityLab");
        root.SetActive(false);
        GameObject templates = Child(root, "Templates");
        templates.SetActive(false);
        m_View = root.AddComponent<CreativityLabView>();
        Child(root, "VO").AddComponent<CreativityLabVoiceOverEventHandler>();
        m_Home = Button(Child(root, "HomeButton", -450, 330), 40);
        Set(m_View, "m_HomeButton", m_Home);
        Set(m_View, "m_EditButton", Button(Child(root, "EditButton", 450, 330), 40));

        // The counter and its anchors
        m_Counter = Child(root, "Counter", COUNTER.x, COUNTER.y).transform;
        foreach (string appliance in new[] { "Attach_Appliance_Starter", "Attach_Appliance_Upgraded" }) Child(m_Counter.gameObject, appliance, -250, 100);
        Child(m_Counter.gameObject, "Attach_Item_ShelfLeft", -200, -50);
        for (int i = 1; i <= 3; i++) Child(m_Counter.gameObject, "Attach_Item_ShelfRight0" + i, 300, 150 - i * 80);
        for (int i = 1; i <= 4; i++)
        {
            Child(m_Counter.gameObject, "Attach_Flavour0" + i, -100 + i * 80, -50);
            Child(m_Counter.gameObject, "Attach_Topping0" + i, -100 + i * 80, -130);
            if (i < 4) Child(m_Counter.gameObject, "Attach_Sauce0" + i, -100 + i * 80, -200);
        }
        GameObject prep = Child(m_Counter.gameObject, "PrepStation", 0, 100);
        prep.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
        prep.AddComponent<DropZone>();
        Set(prep.AddComponent<PrepStation>(), "m_TreatSlot", new FoodItemSlot(Child(prep, "TreatAnchor").transform, eFoodItemType.TREAT));

        // The context and its states
        GameObject contextObj = Child(root, "Context");
        m_Context = contextObj.AddComponent<CreativityLabContext>();
        CreativityLabNextButton next = Child(root, "NextButton", -300, -330).AddComponent<CreativityLabNextButton>();
        next.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
        Set(next, "m_Pulse", next.gameObject.AddComponent<PulseHint>());
        Set(m_Context, "m_NextButton", next);
        Set(m_Context, "m_AnchorSearchTransform", m_Counter);
        // The touch blocker covers the counter while it is being set up
        GameObject blocker = Child(root, "TouchBlocker", COUNTER.x, COUNTER.y);
        blocker.AddComponent<BoxCollider2D>().size = new Vector2(500, 300);
        Set(m_Context, "m_TouchBlocker", blocker.AddComponent<TouchBlocker>());
        StoreLauncher store = Child(root, "StoreLauncher").AddComponent<StoreLauncher>();
        Set(m_Context, "m_StoreLauncher", store);
        TelraTia.Patterns.Pooling.GameObjectPool puffs = Child(root, "PuffPool").AddComponent<TelraTia.Patterns.Pooling.GameObjectPool>();
        GameObject puff = Child(templates, "Puff");
        puff.AddComponent<ParticleSystem>();
        Set(puffs, "m_Prefab", puff);
        Set(m_Context, "m_AddObjectPuffPool", puffs);

        CreativityLabScroller scroller = Scroller(root);
        State(contextObj, typeof(CreativityLabApplianceState), "APPLIANCE_STATE", "Appliances", CreativityLabState.eItemType.APPLIANCE, 1, scroller);
        State(contextObj, typeof(CreativityLabIceCreamState), "ICE_CREAM_STATE", "Flavours", CreativityLabState.eItemType.ICE_CREAM, 4, scroller);
        State(contextObj, typeof(CreativityLabToppingsState), "TOPPINGS_STATE", "Toppings", CreativityLabState.eItemType.TOPPINGS, 4, scroller);
        State(contextObj, typeof(CreativityLabSaucesState), "SAUCES_STATE", "Sauces", CreativityLabState.eItemType.SAUCES, 3, scroller);
        Set(m_View, "m_Context", m_Context);

        // Conveyor, chain, whistle and customers
        BuildCustomers(root, templates);

        CreativityLabFtuxHelper ftux = Child(root, "Ftux").AddComponent<CreativityLabFtuxHelper>();
        Set(ftux, "m_PrepStationSearchAnchor", m_Counter);
        Set(ftux, "m_ConveyorBelt", m_Belt);
        Set(ftux, "m_Chain", m_Chain);
        Set(ftux, "m_HintTime", 100f);
        foreach (string anchor in new[] { "m_DragToPlateStart", "m_DragToPlateEnd", "m_ScrollPlateStart", "m_ScrollPlateEnd" })
            Set(ftux, anchor, Child(ftux.gameObject, anchor).transform);
        ArrowHint mapHint = Child(root, "MapHint").AddComponent<ArrowHint>();
        Set(mapHint, "m_ArrowHint", Child(mapHint.gameObject, "Arrow"));
        Set(ftux, "m_MapHint", mapHint);
        Set(m_Chain, "m_FtuxHelper", ftux);
        Set(m_View, "m_FtuxHelper", ftux);

        SceneManager.MoveGameObjectToScene(root, scene);
        root.SetActive(true);
    }

    CreativityLabScroller Scroller(GameObject root)
    {
        GameObject go = Child(root, "Scroller", SCROLLER.x, SCROLLER.y);
        CreativityLabScroller scroller = go.AddComponent<CreativityLabScroller>();
        Set(scroller, "m_LabContext", m_Context);
        Set(scroller, "m_IsLeftSide", true);
        Set(scroller, "m_TopLimit", Child(go, "Top", 0, 300).transform);
        Set(scroller, "m_BottomLimit", Child(go, "Bottom", 0, -300).transform);
        GameObject panel = Child(go, "Panel");
        Set(scroller, "m_Panel", panel.AddComponent<UIPanel>());
        Set(scroller, "m_ScrollerBackground", Child(panel, "Background"));
        CreativityLabScrollController controller = Child(panel, "ScrollController").AddComponent<CreativityLabScrollController>();
        Set(controller, "m_BoxCollider", controller.gameObject.AddComponent<BoxCollider>());
        foreach (string t in new[] { "TopAnchor", "BottomAnchor", "TopLimit", "BottomLimit" })
            Set(controller, "m_" + t, Child(controller.gameObject, t).transform);
        m_ScrollTarget = Child(controller.gameObject, "ScrollTarget");
        Set(controller, "m_ScrollTarget", m_ScrollTarget.transform);
        Set(scroller, "m_ScrollController", controller);
        return scroller;
    }

    static void State(GameObject context, System.Type type, string id, string data, CreativityLabState.eItemType itemType, int slots, CreativityLabScroller scroller)
    {
        CreativityLabState state = (CreativityLabState)Child(context, id).AddComponent(type);
        state.m_CreativityLabStateId = id;
        Set(state, "m_DataName", data);
        Set(state, "m_ItemType", itemType);
        Set(state, "m_NumberOfSlotsToFill", slots);
        Set(state, "m_Scroller", scroller);
    }

    void BuildCustomers(GameObject root, GameObject templates)
    {
        GameObject go = Child(root, "Customers");
        m_Customers = go.AddComponent<CreativityLabCustomerManager>();
        Set(m_View, "m_CustomerManager", m_Customers);

        GameObject chainObj = Child(go, "Chain");
        chainObj.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
        m_Chain = chainObj.AddComponent<CreativityLabChain>();
        Set(m_Chain, "m_HiddenPosition", new Vector3(300, 600, 0));
        Set(m_Chain, "m_ShownPosition", new Vector3(300, 300, 0));
        Set(m_Chain, "m_PulledPosition", new Vector3(300, 250, 0));
        foreach (string speed in new[] { "m_ShowSpeed", "m_HideSpeed", "m_PullSpeed", "m_PullToShownSpeed", "m_PullToHiddenSpeed" }) Set(m_Chain, speed, 2000f);
        Set(m_Customers, "m_Chain", m_Chain);

        GameObject whistleObj = Child(go, "Whistle");
        CreativityLabWhistle whistle = whistleObj.AddComponent<CreativityLabWhistle>();
        Set(whistle, "m_Animator", Animated(Child(whistleObj, "Animation"), "Whistle"));
        Set(whistle, "m_Panel", whistleObj.AddComponent<UIPanel>());
        Set(whistle, "m_SteamParticle", whistleObj.AddComponent<ParticleSystem>());
        Set(m_Customers, "m_Whistle", whistle);

        m_Belt = Belt(go);
        Set(m_Customers, "m_ConveyorBelt", m_Belt);

        CustomerPropDefinition props = ScriptableObject.CreateInstance<CustomerPropDefinition>();
        Set(props, "m_Frequencies", new PropCategoryPropFrequencyFrequencyCalculatorDictionary());
        Set(props, "m_AllProps", new PropCategoryPropFrequencyListStringDictionary());
        Set(m_Customers, "m_PropDefinition", props);
        Set(m_Customers, "m_BaseCustomer", CustomerTemplate(templates));
        Set(m_Customers, "m_CustomerPoolAnchor", Child(go, "Pool").transform);
        Set(m_Customers, "m_EatingControllerBase", EatingTemplate(templates));
        Set(m_Customers, "m_StartAnchor", Child(go, "Start", -700, 150).transform);
        Set(m_Customers, "m_EndAnchor", Child(go, "End", 700, 150).transform);
        Set(m_Customers, "m_Confetti", go.AddComponent<ParticleSystem>());
    }

    ConveyorBelt Belt(GameObject parent)
    {
        GameObject go = Child(parent, "Belt", BELT.x, BELT.y);
        ConveyorBelt belt = go.AddComponent<ConveyorBelt>();
        Set(belt, "m_LeftLimit", Child(go, "Left", -600, 0).transform);
        Set(belt, "m_RightLimit", Child(go, "Right", 600, 0).transform);
        Set(belt, "m_LeftVisibleLimit", Child(go, "LeftVisible", -500, 0).transform);
        Set(belt, "m_RightVisibleLimit", Child(go, "RightVisible", 500, 0).transform);
        Set(belt, "m_Gear", Child(go, "Gear").AddComponent<ConveyorBeltGear>());
        Set(belt, "m_Line", Child(go, "Line").AddComponent<ConveyorBeltLine>());

        GameObject scrollObj = Child(go, "Plates");
        scrollObj.SetActive(false);
        ConveyorBeltScrollItemController scroll = scrollObj.AddComponent<ConveyorBeltScrollItemController>();
        Set(scroll, "m_CenterPoint", Child(go, "Center").transform);
        Set(scroll, "m_ItemSpacing", 300f);
        Set(scroll, "m_ScrollBehaviourType", "ConveyorBeltBehaviour");
        m_Plates.Clear();
        for (int i = 0; i < 4; i++)
        {
            GameObject plateObj = Child(scrollObj, "Plate" + i, i * 300, 0);
            PlateScrollDataItem plate = plateObj.AddComponent<PlateScrollDataItem>();
            Set(plate, "m_PlateTop", Child(plateObj, "Top").AddComponent<AlriLix>());
            Set(plate, "m_PlateTopSpriteNames", new List<string>());
            GameObject drop = Child(plateObj, "Drop", 0, 20);
            drop.AddComponent<BoxCollider2D>().size = new Vector2(150, 150);
            Set(plate, "m_DropZone", drop.AddComponent<DropZone>());
            PlateFoodItemSlot slot = new PlateFoodItemSlot();
            Set(slot, "m_Anchor", drop.transform);
            Set(slot, "m_AcceptedType", "TREAT");
            Set(plate, "m_TreatSlot", slot);
            Set(plate, "m_Camera", Child(plateObj, "Camera").AddComponent<Camera>());
            // The layers showing the treat's captures: unit quads over the drop zone, which the plate scales to each capture
            foreach (string layer in new[] { "Front", "Middle", "Back" })
                Set(plate, "m_" + layer + "Renderer", Quad(Child(drop, layer), 1, 1));
            m_Plates.Add(plate);
        }
        Set(belt, "m_ScrollItemController", scroll);
        scrollObj.SetActive(true);
        return belt;
    }

    static CreativityLabCustomer CustomerTemplate(GameObject parent)
    {
        GameObject go = Child(parent, "Customer");
        CreativityLabCustomer customer = go.AddComponent<CreativityLabCustomer>();
        Set(customer, "m_WalkSpeed", 800f);
        Set(customer, "m_EatingParticles", new List<EatingParticle>());
        GameObject anim = Child(go, "Animation");
        anim.AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        Animated(anim, "IDLE_HAPPY", "IDLE_NEUTRAL", "WALKING_HAPPY", "WALKING_CONE", "EATING", "PAYOFF");
        Child(anim, "ROOT");
        Child(anim, "Anchor_IceCream_child");
        return customer;
    }

    static EatingController EatingTemplate(GameObject parent)
    {
        GameObject go = Child(parent, "EatingController");
        EatingController eating = go.AddComponent<EatingController>();
        Set(eating, "m_RenderCamera", Child(go, "RenderCamera").AddComponent<Camera>());
        GameObject canvasObj = Child(go, "Canvas");
        TelraTia.Drawing.CanvasEvaluation evaluation = canvasObj.AddComponent<TelraTia.Drawing.CanvasEvaluation>();
        EatingCanvas canvas = canvasObj.AddComponent<EatingCanvas>();
        Set(canvas, "m_Evaluation", evaluation);
        Set(eating, "m_EatingCanvas", canvas);
        Set(eating, "m_EatingCanvasEvaluation", evaluation);
        Set(eating, "m_EatingRenderer", Child(go, "Bite").AddComponent<MeshRenderer>());
        return eating;
    }

    // ---- helpers ----

    /// <summary>A drawn quad of the given size, as the art's meshes give.</summary>
    static MeshRenderer Quad(GameObject go, float width, float height)
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(-width / 2, -height / 2, 0), new Vector3(-width / 2, height / 2, 0), new Vector3(width / 2, height / 2, 0), new Vector3(width / 2, -height / 2, 0) };
        mesh.RecalculateBounds();
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        return go.AddComponent<MeshRenderer>();
    }

    CreativityLabScrollerDataItem Tile(string itemId)
    {
        CreativityLabScrollerDataItem tile = System.Array.Find(m_ScrollTarget.GetComponentsInChildren<CreativityLabScrollerDataItem>(), t => t.ItemId == itemId);
        Assert.True(tile != null, itemId + " is on the scroller");
        return tile;
    }

    void TapTile(string itemId)
    {
        TapUI(Tile(itemId).transform.position);
        Frames(3);
    }

    void TapNext()
    {
        Assert.True(m_Context.NextButton.IsVisible, "the next button shows");
        TapUI(m_Context.NextButton.transform.position);
        Seconds(2);
    }

    string Dispensed(string anchor)
    {
        Dispenser dispenser = m_Counter.Find(anchor).GetComponentInChildren<Dispenser>();
        return dispenser == null ? null : (string)dispenser.ItemToDispense.FoodItemId;
    }

    /// <summary>The character's truck, two flavours, a topping and (but for the frozen yogurt truck) a sauce, then the counter is done.</summary>
    void BuildCounter(string truck = "StrawberryTruck")
    {
        TapTile(truck);
        TapNext();
        TapTile("VanillaIceCream");
        TapTile("StrawberryIceCream");
        TapNext();
        TapTile("Cherries");
        TapNext();
        if (m_Context.SelectedAppliance != eTreatType.FRO_YO)
        {
            TapTile("ChocolateSauce");
            TapNext();
        }
        Assert.Null(StateId);
    }

    /// <summary>A cone from the left shelf at the prep station, each given counter item dragged onto it in turn.</summary>
    TreatContainer MakeCone(params string[] anchors)
    {
        Vector3 prep = m_Counter.Find("PrepStation").position;
        Drag(m_Counter.Find("Attach_Item_ShelfLeft").position, prep);
        foreach (string anchor in anchors) Drag(m_Counter.Find(anchor).position, prep);
        return m_Counter.Find("PrepStation").GetComponent<PrepStation>().TreatSlot.Item.GetComponent<TreatContainer>();
    }

    string StateId { get { return m_Context.CurrentState == null ? null : m_Context.CurrentState.StateId; } }

    // ---- jobs ----

    [Fact]
    public void Counter_IsBuiltStateByState_AndRestoredOnTheNextVisit()
    {
        OpenLab();
        Assert.Equal("APPLIANCE_STATE", StateId);
        TapTile("StrawberryTruck");
        Assert.NotNull(m_Counter.Find("Attach_Appliance_Starter/Appliance_Starter"));
        TapNext();

        Assert.Equal("ICE_CREAM_STATE", StateId);
        TapTile("VanillaIceCream");
        TapTile("StrawberryIceCream");
        Assert.Equal("VANILLA_ICE_CREAM", Dispensed("Attach_Flavour01"));
        Assert.Equal("STRAWBERRY_ICE_CREAM", Dispensed("Attach_Flavour02"));
        TapTile("VanillaIceCream");     // a second tap takes it off the counter
        Frames(2);
        Assert.Null(Dispensed("Attach_Flavour01"));
        TapNext();

        Assert.Equal("TOPPINGS_STATE", StateId);
        TapTile("Cherries");
        Assert.Equal("CHERRIES", Dispensed("Attach_Topping01"));
        TapNext();

        Assert.Equal("SAUCES_STATE", StateId);
        TapTile("ChocolateSauce");
        Assert.Equal("CHOCOLATE_SAUCE", Dispensed("Attach_Sauce01"));
        TapNext();
        Assert.Null(StateId);
        Assert.True(Get<UIButton>(m_View, "m_EditButton").gameObject.activeSelf, "the counter is done: the edit button shows");

        // Next visit: the saved counter is placed back
        TapUI(m_Home.transform.position);
        Seconds(2);
        OpenLab();
        Assert.NotNull(m_Counter.Find("Attach_Appliance_Starter/Appliance_Starter"));
        Assert.Null(Dispensed("Attach_Flavour01"));
        Assert.Equal("STRAWBERRY_ICE_CREAM", Dispensed("Attach_Flavour02"));
        Assert.Equal("CHERRIES", Dispensed("Attach_Topping01"));
        Assert.Equal("CHOCOLATE_SAUCE", Dispensed("Attach_Sauce01"));
    }

    [Fact]
    public void HomeButton_ReturnsToTheSubMapItCameFrom_OrToTheWorldMap()
    {
        OpenLab(new Dictionary<string, object> { { "CHARACTER_KEY", "CHERRY" } });
        Assert.Equal("CREATIVITY_LAB", FlowManager.Instance.CurrentViewNode.Key);
        TapUI(m_Home.transform.position);
        Seconds(2);
        Assert.Equal("GO_TO_SUB_MAP_CHERRY", FlowManager.Instance.LastUsedActionKey);
        Assert.Equal("SUB_MAP", FlowManager.Instance.CurrentViewNode.Key);

        OpenLab();
        TapUI(m_Home.transform.position);
        Seconds(2);
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewNode.Key);
    }

    [Fact]
    public void FrozenYogurtCounter_SkipsTheSauces()
    {
        OpenLab();
        TapTile("RaspberryTruck");
        Assert.NotNull(m_Counter.Find("Attach_Appliance_Starter/Appliance_Starter"));
        Assert.Equal(eTreatType.FRO_YO, m_Context.SelectedAppliance);
        TapNext();
        TapTile("VanillaIceCream");
        TapNext();
        Assert.Equal("TOPPINGS_STATE", StateId);
        TapTile("Cherries");
        TapNext();
        Assert.Null(StateId);
        Assert.True(Get<UIButton>(m_View, "m_EditButton").gameObject.activeSelf, "the counter is done without a sauce step");
    }

    [Fact]
    public void LockedTiles_AnUnboughtPackOpensTheStore_AnUnearnedCrateItemIsAGiftBox()
    {
        OpenLab();
        Assert.True(Tile("StrawberryUpgrade").IsLocked);
        TapTile("StrawberryUpgrade");
        Seconds(1);
        Assert.Equal("STORE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Null(m_Counter.Find("Attach_Appliance_Upgraded/Appliance_Upgraded"));
        FlowManager.Instance.TriggerAction("CLOSE");
        Seconds(1);

        TapTile("StrawberryTruck");
        TapNext();
        CreativityLabScrollerDataItem chocolate = Tile("ChocolateIceCream");
        Assert.False(chocolate.IsAvailable);
        Assert.True(Get<AlriLix>(chocolate, "m_GiftboxIcon").gameObject.activeSelf, "a gift box covers the crate's item");
        Assert.False(Get<AlriLix>(chocolate, "m_DisplayedAsset").gameObject.activeSelf);
        Assert.True(Tile("VanillaIceCream").IsAvailable);
        TapTile("ChocolateIceCream");
        Assert.Null(Dispensed("Attach_Flavour01"));
        Assert.Equal("CREATIVITY_LAB", FlowManager.Instance.CurrentViewNode.Key);
    }

    [Theory]
    [InlineData("StrawberryTruck", "CHOCOLATE_SAUCE")]
    [InlineData("RaspberryTruck", null)]
    public void PlatingATreat_OfTwoScoopsATopping_AndASauce_SavesItsImagesToTheGallery_AndTheConveyorBringsItToTheCenter(string truck, string sauce)
    {
        OpenLab();
        BuildCounter(truck);
        PlateScrollDataItem plate = m_Plates[1];
        TreatContainer treat = sauce == null ? MakeCone("Attach_Flavour01", "Attach_Flavour02", "Attach_Topping01")
            : MakeCone("Attach_Flavour01", "Attach_Flavour02", "Attach_Topping01", "Attach_Sauce01");
        // the scoops' slots, made from the flavour builder's anchors, took the second scoop, the topping and the sauce (the frozen yogurt counter has none)
        List<string> expected = new List<string> { "VANILLA_ICE_CREAM", "STRAWBERRY_ICE_CREAM", "CHERRIES" };
        if (sauce != null) expected.Add(sauce);
        Assert.Equal(expected, treat.FoodItems.ConvertAll(id => (string)id));
        FoodItem topping = System.Array.Find(treat.GetComponentsInChildren<FoodItem>(), f => f.FoodItemId == eFoodItemId.CHERRIES);
        Assert.Equal("REGULAR_TOPPING_Anchor", topping.ParentSlot.Anchor.name);
        Drag(m_Counter.Find("PrepStation").position, plate.TreatAnchor.position);
        Assert.True(plate.IsSlotFilled, "the plate took the treat");
        Assert.True(plate.MiddleRenderer.gameObject.activeSelf, "the plate shows the treat's capture");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Gallery", "Thumbnail_1.png")));
        Seconds(2);
        ConveyorBeltScrollItemController scroll = Get<ConveyorBeltScrollItemController>(m_Belt, "m_ScrollItemController");
        Assert.Same(plate, scroll.GetSelectedComponent());
        Assert.Equal(scroll.CenterPoint.position.x, plate.transform.position.x, 1);
    }

    /// <summary>Watches a subject's notifications.</summary>
    class Watcher : IObserver
    {
        public object Args;
        public void OnNotify(ISubject subject, object args) { Args = args; }
    }

    const int TREAT_TOP_ROW = 229;

    /// <summary>A treat plated on an earlier visit, as the gallery keeps it: a 128x256 capture, opaque up to row 229, clear above.</summary>
    static void SavedTreat(int plateIndex)
    {
        Texture2D capture = new Texture2D(128, 256, TextureFormat.ARGB32, false);
        for (int y = 0; y < 256; y++)
            for (int x = 0; x < 128; x++)
                capture.SetPixel(x, y, y <= TREAT_TOP_ROW && Mathf.Abs(x - 63.5f) < 40 ? new Color(1f, 0.9f, 0.7f, 1f) : Color.clear);
        new GalleryItemData(plateIndex, capture, null);
    }

    [Fact]
    public void CallingACustomer_ThePooledCustomerEatsTheTreatBiteByBite_AndThePlateIsCleared()
    {
        // The stand-in's cameras draw nothing, so a treat plated now captures blank: eat one the gallery kept
        SavedTreat(0);
        OpenLab();
        PlateScrollDataItem plate = m_Plates[0];
        Assert.True(plate.IsSlotFilled, "the plate shows the gallery's treat");
        Seconds(1);
        Assert.True(m_Chain.IsShown, "an edible plate shows the chain");
        string thumbnail = Path.Combine(Application.persistentDataPath, "Gallery", "Thumbnail_0.png");
        Assert.True(File.Exists(thumbnail));

        TapUI(m_Chain.transform.position);
        List<EatingController> eating = Get<List<EatingController>>(m_Customers, "m_ActiveEatingControllers");
        Assert.Single(eating);
        EatingController controller = eating[0];
        CreativityLabCustomer customer = controller.Customer;
        TelraTia.Drawing.CanvasEvaluation evaluation = Get<TelraTia.Drawing.CanvasEvaluation>(controller, "m_EatingCanvasEvaluation");
        Watcher eaten = new Watcher();
        Get<EatingCanvas>(controller, "m_EatingCanvas").RegisterObserver(eaten);
        List<float> bites = new List<float>();
        for (int i = 0; i < 600 && plate.IsSlotFilled; i++)
        {
            Frames(1);
            float y = Get<Vector3>(controller, "m_Cursor").y;
            if (Get<Vector3>(controller, "m_TopLeft") != Vector3.zero && (bites.Count == 0 || bites[bites.Count - 1] != y)) bites.Add(y);
        }
        // it walked up to the plate brought to the middle of the belt
        Assert.Equal(m_Belt.CenterPoint.position.x - 50f, customer.transform.position.x, 1);
        // bite by bite, 30 apart, from the top of the treat down, until the canvas evaluation found it eaten
        Assert.Equal(plate.TreatAnchor.position.y + TREAT_TOP_ROW, bites[0], 1);
        Assert.True(bites.Count >= 5, "several bites: " + bites.Count);
        for (int i = 1; i < bites.Count; i++) Assert.Equal(bites[i - 1] - 30f, bites[i], 1);
        Assert.True(evaluation.IsCompleted, "the canvas evaluation completed");
        Assert.Same(evaluation, eaten.Args);
        Assert.True(bites[bites.Count - 1] > plate.TreatAnchor.position.y, "the evaluation, not the plate's bottom, ended the meal");
        Assert.False(plate.IsSlotFilled, "the treat is eaten");
        Assert.False(plate.MiddleRenderer.gameObject.activeSelf);
        Assert.False(File.Exists(thumbnail), "its images are gone");
        Seconds(5);
        Assert.Empty(eating);
        Assert.Contains(customer, Get<MonoBehaviourPool<CreativityLabCustomer>>(m_Customers, "m_CustomerPool").ItemsInPool);
    }
}
