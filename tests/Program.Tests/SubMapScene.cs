// Shared set-up of the sub-map tests: fills the SubMap scene from sceneLoaded as its scene file would,
// launches the app, opens the sub map and runs its states; taps through the main camera and TouchManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Base of the sub-map tests: the SubMap scene builder and the steps every sub-map job starts with.</summary>
public abstract class SubMapScene : World, IDisposable
{
    protected static readonly eCharacterId STRAWBERRY = eCharacterId.STRAWBERRY;

    /// <summary>The character whose sub map the test opens (STRAWBERRY unless the test picks another).</summary>
    protected eCharacterId m_Character = STRAWBERRY;

    // ---------------------------------------------------------------- scene builder

    /// <summary>What the SubMap scene holds, as its scene file would.</summary>
    protected sealed class Scene
    {
        public SubMapView View;
        public SubMapManager Manager;
        public SubMapContext Context;
        public ScrollCameraController Scroller;
        public TruckManager Trucks;
        public ConfirmationButton Confirm;
        public MapNode Start, End, Garage;
        public List<MapNode> Levels = new List<MapNode>();
        public List<MapNode> Chests = new List<MapNode>();
    }

    protected Scene m_Scene;

    protected const float LEFT_LIMIT = -1400f, RIGHT_LIMIT = 2000f, STEP = 200f;

    /// <summary>Fills the SubMap scene when the flow loads it: a straight road START - L0 - L1 - L2 - GARAGE - L3 - L4 - L5 - END,
    /// a chest node above L2 and L4, two trucks, the scroller with its limits, the UI, and the context with every state.</summary>
    protected void FillSubMapScene(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "InGame" || scene.name == "CreativityLab")
        {
            GameObject next = new GameObject(scene.name);
            SceneManager.MoveGameObjectToScene(next, scene);
            next.AddComponent<ViewProbe>();
        }
        if (scene.name == "DialogueCutscene")
        {
            GameObject cutscene = new GameObject("DialogueCutscene");
            SceneManager.MoveGameObjectToScene(cutscene, scene);
            cutscene.AddComponent<DialogueCutsceneView>();
        }
        if (scene.name != "SubMap") return;
        Scene s = m_Scene = new Scene();
        GameObject root = new GameObject("SubMap");
        root.SetActive(false);
        SceneManager.MoveGameObjectToScene(root, scene);

        s.View = root.AddComponent<SubMapView>();
        GameObject map = Child(root, "Map");
        s.Manager = map.AddComponent<SubMapManager>();

        // Road
        Material pathSkin = new Material(Shader.Find("TelraTia/Color Ramp Simple"));
        List<MapNode> road = new List<MapNode>();
        road.Add(s.Start = Node(map, "Start", -4 * STEP, 0, MapNode.eNodeType.START, MapNode.eLevelType.NONE, -1, pathSkin));
        for (int i = 0; i < 3; i++) road.Add(Level(map, i, -3 + i, pathSkin, s));
        road.Add(s.Garage = Node(map, "Garage", 0, 0, MapNode.eNodeType.REGULAR, MapNode.eLevelType.GARAGE, 0, pathSkin));
        for (int i = 3; i < 6; i++) road.Add(Level(map, i, i - 2, pathSkin, s));
        road.Add(s.End = Node(map, "End", 5 * STEP, 0, MapNode.eNodeType.END, MapNode.eLevelType.NONE, -1, pathSkin));
        for (int i = 0; i + 1 < road.Count; i++) Link(road[i], road[i + 1], MapNode.eNeighborPositions.RIGHT);
        for (int c = 0; c < 2; c++)
        {
            MapNode below = s.Levels[2 + 2 * c];
            MapNode chest = Node(map, "Chest" + c, below.transform.position.x, 150, MapNode.eNodeType.REGULAR, MapNode.eLevelType.CHEST, c, pathSkin);
            Link(below, chest, MapNode.eNeighborPositions.TOP);
            s.Chests.Add(chest);
        }
        GarageIcon(s.Garage);

        // Camera, trucks, UI
        s.Scroller = Child(map, "Scroller").AddComponent<ScrollCameraController>();
        Set(s.Scroller, "m_LeftLimit", Child(map, "LeftLimit", LEFT_LIMIT).transform);
        Set(s.Scroller, "m_RightLimit", Child(map, "RightLimit", RIGHT_LIMIT).transform);
        s.Trucks = Child(map, "Trucks").AddComponent<TruckManager>();
        TruckTypeTruckPairDictionary trucks = new TruckTypeTruckPairDictionary();
        foreach (SubMapTruck.eTruckType type in new[] { SubMapTruck.eTruckType.BASE, SubMapTruck.eTruckType.UPGRADED })
        {
            SubMapTruck truck = Child(s.Trucks.gameObject, "Truck" + type).AddComponent<SubMapTruck>();
            Set(truck, "m_Hover", Child(truck.gameObject, "Body").AddComponent<Hover>());
            Set(truck, "m_GodRays", Child(truck.gameObject, "Rays").AddComponent<GodRays>());
            trucks.Add(type, truck);
        }
        Set(s.Trucks, "m_Trucks", trucks);

        GameObject ui = Child(root, "UI");
        SubMapUIManager uiManager = ui.AddComponent<SubMapUIManager>();
        Fill(Child(ui, "LetterBox").AddComponent<LetterBox>(), "m_TopPanel", "m_BotPanel");
        StarCounter stars = Child(ui, "StarCounter").AddComponent<StarCounter>();
        Fill(stars, "m_Anchor", "m_Amount");
        Set(stars, "m_AssetRenderers", new List<Renderer>());
        Set(uiManager, "m_StarCounter", stars);
        Set(uiManager, "m_SubMap", s.Manager);
        s.Confirm = Child(ui, "ConfirmationButton").AddComponent<ConfirmationButton>();
        Button(s.Confirm.gameObject, 60);
        CreativityLabButton lab = Child(ui, "LabButton").AddComponent<CreativityLabButton>();
        Fill(lab, "m_ButtonAnchor", "m_NotificationBall", "m_NotificationText", "m_TouchBlocker", "m_BerrykinPanel", "m_BerrykinAnchor");
        Set(lab, "m_Button", Button(Child(lab.gameObject, "Button", 600, 300), 40));
        StoreLauncher store = Child(ui, "StoreLauncher").AddComponent<StoreLauncher>();

        Set(s.Manager, "m_UIManager", uiManager);
        Set(s.Manager, "m_Scroller", s.Scroller);
        Set(s.Manager, "m_TruckManager", s.Trucks);
        Set(s.Manager, "m_CreativityLabButton", lab);
        Set(s.Manager, "m_ConfirmationButton", s.Confirm);
        Set(s.Manager, "m_StoreLauncher", store);

        Child(root, "SubMapVO").AddComponent<SubMapVoiceOverEventHandler>();

        // The context and its states, in the order the sub map runs them
        GameObject context = Child(root, "Context");
        s.Context = context.AddComponent<SubMapContext>();
        SubMapCharacterTerrainDesaturation terrain = Child(map, "Terrain").AddComponent<SubMapCharacterTerrainDesaturation>();
        Set(terrain, "m_CutOff", Child(terrain.gameObject, "CutOff", -3000).transform);
        string[] order = { "INTRO_SCROLL_STATE", "STAR_REVEAL_STATE", "LEVEL_REVEAL_STATE", "FLYOVER_CRATE_STATE", "FLYOVER_CHEST_STATE",
                           "FLYOVER_NO_DROP_STATE", "MONUMENT_REVEAL_STATE", "SCENE_CHANGE_STATE", "END_STATE" };
        Type[] types = { typeof(SubMapIntroScrollState), typeof(SubMapStarRevealState), typeof(SubMapLevelRevealState), typeof(SubMapFlyoverCrateState),
                         typeof(SubMapFlyoverChestState), typeof(SubMapFlyoverState), typeof(SubMapMonumentRevealState), typeof(SubMapSceneChangeState), typeof(SubMapEndState) };
        for (int i = 0; i < order.Length; i++)
        {
            SubMapState state = (SubMapState)Child(context, order[i]).AddComponent(types[i]);
            state.m_SubMapStateId = order[i];
            state.m_NextSubMapStateId = i + 1 < order.Length ? order[i + 1] : null;
            if (state is SubMapFlyoverState)
            {
                Set(state, "m_PlaneStartAnchor", Child(state.gameObject, "PlaneStart", -900, 200).transform);
                Set(state, "m_PlaneEndAnchor", Child(state.gameObject, "PlaneEnd", 900, 200).transform);
            }
            if (state is SubMapLevelRevealState) Set(state, "m_SubMapTerrian", terrain);
        }

        Set(s.View, "m_SubMap", s.Manager);
        Set(s.View, "m_SubMapContext", s.Context);
        Set(s.View, "m_StarCounter", stars);
        Set(s.View, "m_LabButton", lab.transform);
        root.SetActive(true);
    }

    /// <summary>Sets each named field to a new child holding a component of the field's type (or the child itself).</summary>
    protected static void Fill(Component owner, params string[] fields)
    {
        foreach (string field in fields)
        {
            FieldInfo f = null;
            for (Type t = owner.GetType(); f == null && t != null; t = t.BaseType)
                f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            GameObject go = Child(owner.gameObject, field);
            object value = f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Transform) ? go.transform : (object)go.AddComponent(f.FieldType);
            f.SetValue(owner, value);
        }
    }

    protected static MapNode Node(GameObject map, string name, float x, float y, MapNode.eNodeType nodeType, MapNode.eLevelType levelType, int index, Material skin)
    {
        MapNode node = Child(map, name, x, y).AddComponent<MapNode>();
        node.NodeType = nodeType;
        Set(node, "m_LevelType", levelType);
        Set(node, "m_LevelIndex", index);
        SpriteRenderer visual = Child(node.gameObject, "Path").AddComponent<SpriteRenderer>();
        visual.sharedMaterial = skin;
        Set(node, "m_Visuals", new List<Renderer> { visual });
        Set(node, "m_ValidNeighborPositions", Enum.GetValues(typeof(MapNode.eNeighborPositions)).Cast<MapNode.eNeighborPositions>().ToList());
        Set(node, "m_RevealMasks", Enum.GetValues(typeof(MapNode.eNeighborPositions)).Cast<MapNode.eNeighborPositions>()
            .Select(p => new MapNode.RevealMask { StartPosition = p, Mask = new Texture2D(4, 4) }).ToList());
        if (levelType == MapNode.eLevelType.CHEST)
        {
            ChestLevelIcon icon = Icon<ChestLevelIcon>(node);
            Fill(icon, "m_Flag");
        }
        return node;
    }

    protected static MapNode Level(GameObject map, int index, int column, Material skin, Scene s)
    {
        MapNode node = Node(map, "Level" + index, column * STEP, 0, MapNode.eNodeType.REGULAR, MapNode.eLevelType.NORMAL, index, skin);
        NormalLevelIcon icon = Icon<NormalLevelIcon>(node);
        List<LevelButtonStar> stars = new List<LevelButtonStar>();
        for (int i = 0; i < 3; i++)
        {
            stars.Add(Child(icon.gameObject, "Star" + i, -20 + 20 * i, 30).AddComponent<LevelButtonStar>());
            Fill(stars[i], "m_Slot", "m_Star");
        }
        Set(icon, "m_Stars", stars);
        s.Levels.Add(node);
        return node;
    }

    protected static T Icon<T>(MapNode node) where T : LevelIcon
    {
        T icon = Child(node.gameObject, "Icon").AddComponent<T>();
        Set(icon, "m_Button", Button(icon.gameObject, 40));
        ConfirmationButtonAnchor anchor = Child(icon.gameObject, "ConfirmAnchor", 0, -70).AddComponent<ConfirmationButtonAnchor>();
        Set(anchor, "m_Anchor", anchor.transform);
        Set(icon, "m_ConfirmationButtonAnchor", anchor);
        Set(icon, "m_RewardAnchor", Child(icon.gameObject, "RewardAnchor").transform);
        SpriteRenderer slot = Child(icon.gameObject, "Slot").AddComponent<SpriteRenderer>();
        slot.sharedMaterial = new Material(Shader.Find("TelraTia/Color Ramp Simple"));
        Set(icon, "m_SlotVisuals", new List<Renderer> { slot });
        Set(node, "m_LevelIcon", icon);
        return icon;
    }

    protected static void GarageIcon(MapNode node)
    {
        GarageLevelIcon icon = Icon<GarageLevelIcon>(node);
        Fill(icon, "m_GarageObject", "m_Lock", "m_Flash", "m_Conveyor", "m_Door");
        Fill(Get<LockIcon>(icon, "m_Lock"), "m_LockIcon", "m_ParticleSystem");
        foreach (string item in new[] { "m_Conveyor", "m_Door" })
        {
            GarageEntranceItem entrance = Get<GarageEntranceItem>(icon, item);
            Fill(entrance, "m_Asset", "m_CloseAnchor", "m_OpenAnchor");
            Get<Transform>(entrance, "m_OpenAnchor").localPosition = new Vector3(0, 20, 0);
        }
    }

    protected static void Link(MapNode a, MapNode b, MapNode.eNeighborPositions side)
    {
        a.AddNeighbor(b, side);
    }

    /// <summary>Stands for the view the sub map leads to (in game, lab): keeps what the flow opened it with.</summary>
    protected class ViewProbe : View
    {
        public static Dictionary<string, object> Parameters;
        public override void OnViewLoaded(Dictionary<string, object> parameters) { Parameters = parameters; base.OnViewLoaded(parameters); }
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>Saves the progress of a player who has played the first levels (3 stars each unless told) and seen them on the map.</summary>
    protected void SaveProgress(int levelsCompleted, int stars = 3)
    {
        eCharacterId c = m_Character;
        SaveManager.Instance.SetSubMapIntroSeen(c, true);
        SaveManager.Instance.SetSubMapPurchaseRefreshSeen(c, true);
        SaveManager.Instance.SetLastPlayedTruck(c, SubMapTruck.eTruckType.BASE);
        for (int i = 0; i < levelsCompleted; i++)
        {
            AchievementManager.Instance.CompleteLevel(c, i, stars);
            AchievementManager.Instance.SetPreviousLevelState(c, MapNode.eLevelType.NORMAL, i, LevelIcon.eLevelState.COMPLETE);
        }
        AchievementManager.Instance.SetPreviousLevelState(c, MapNode.eLevelType.NORMAL, levelsCompleted, LevelIcon.eLevelState.TO_DO);
        AchievementManager.Instance.UpdatePreviousNumberOfStars(c);
        SaveManager.Instance.SetLastPlayedLevel(c, new MapNode.LevelInfo(MapNode.eLevelType.NORMAL, levelsCompleted - 1));
        SaveManager.Instance.Save();
    }

    /// <summary>Starts the app as the Player does (AppLauncher) and fills the SubMap scene whenever it loads.</summary>
    protected new void Launch()
    {
        // EncryptedSaveFile keeps the save folder of the first test run in this process (a static readonly path): empty it
        string savePath = (string)typeof(EncryptedSaveFile).GetField("PERSISTENT_DATA_PATH", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        if (savePath != Application.persistentDataPath && System.IO.Directory.Exists(savePath))
        {
            System.IO.Directory.Delete(savePath, true);
            System.IO.Directory.CreateDirectory(savePath);
        }
        ViewProbe.Parameters = null;
        new GameObject("AppLauncher").AddComponent<AppLauncher>();
        SceneManager.sceneLoaded += FillSubMapScene;
        Frames(5);
    }

    void IDisposable.Dispose()
    {
        SceneManager.sceneLoaded -= FillSubMapScene;
        Dispose();
    }

    protected void OpenSubMap()
    {
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_SUB_MAP_" + m_Character));
        for (int i = 0; i < 600 && (FlowManager.Instance.IsBusy || m_Scene == null); i++) Frames(1);
        Assert.NotNull(m_Scene);
    }

    /// <summary>Runs frames until the sub-map states have reached the end state.</summary>
    protected void RunStates(float maxSeconds = 30f)
    {
        for (float t = 0; t < maxSeconds && m_Scene.Context.IsRunning; t += 0.1f) Seconds(0.1f);
        Assert.False(m_Scene.Context.IsRunning, "the sub-map states did not reach the end state; current: " + m_Scene.Context.CurrentState);
        Seconds(1); // the letter box slides away, then the map takes touches
    }

    protected static void AssertNear(float expected, float actual, string what)
    {
        Assert.True(Mathf.Abs(expected - actual) < 1f, what + ": expected " + expected + ", got " + actual);
    }
}
