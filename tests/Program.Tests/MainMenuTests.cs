// Main menu / world map: opening the map through the flow, picking an area, the payoff state machine,
// the evolution and progression props, and the star menu's chest list. The MainMenu scene is filled from sceneLoaded.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests : World
{
    #region Scene builder

    static readonly string[] StateChain =
    {
        "FTUX_STATE", "ZOOM_IN_STATE", "WAIT_FOR_TRANSITION_STATE", "MONUMENT_REVEAL_STATE", "AREA_COMPLETE_STATE",
        "DIALOGUE_STATE", "OVERALL_EVOLUTION_STATE", "CHEST_FLY_OVER_STATE", "REVEAL_ALL_AREAS_STATE",
        "ALL_AREAS_COMPLETE_STATE", "ALL_STARS_COLLECTED_STATE", "END_STATE",
    };

    /// <summary>What the MainMenu scene holds, as the tests reach it.</summary>
    class Map
    {
        public MainMenuView View;
        public MainMenuManager Manager;
        public MainMenuContext Context;
        public StarCounter Stars;
        public TouchBlocker Blocker;
        public readonly Dictionary<string, MainMenuNode> Nodes = new Dictionary<string, MainMenuNode>();
        public readonly List<string> StatesRun = new List<string>();
        public Transform Level1Prop, Level3Prop;
        public SlideInEvolutionProp Balloon;
        public Ambient Ambient;
        public Transform BalloonStart;
    }

    static MeshRenderer Quad(GameObject parent, string name)
    {
        MeshRenderer r = Child<MeshRenderer>(parent, name);
        r.sharedMaterial = new Material(Shader.Find("TelraTia/Unlit Transparent"));
        return r;
    }

    static UIButton Button(GameObject parent, string name, Vector3 position)
    {
        GameObject go = Child(parent, name);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().size = new Vector2(60f, 60f);
        return go.AddComponent<UIButton>();
    }

    /// <summary>A world-map node for an area, with its icon, character, trucks, lock, chest bubble and sparkles.</summary>
    static MainMenuNode Node(GameObject parent, string character, Vector3 position)
    {
        GameObject go = Child(parent, "Node_" + character);
        go.transform.position = position;
        MainMenuNode node = go.AddComponent<MainMenuNode>();
        Set(node, "m_CharacterID", character);
        GameObject icon = Child(go, "Icon");
        MainMenuLevelIcon levelIcon = icon.AddComponent<MainMenuLevelIcon>();
        Set(levelIcon, "m_Button", Button(icon, "Button", position));
        Set(levelIcon, "m_SlotVisuals", new List<Renderer> { Quad(icon, "Slot") });
        GameObject count = Child(icon, "StarCount");
        Set(levelIcon, "m_LevelStarCount", count);
        Set(levelIcon, "m_StarText", Child<TextMesh>(count, "Text"));
        Set(node, "m_MainMenuLevelIcon", levelIcon);
        Set(node, "m_Character", Child(go, "Character"));
        Set(node, "m_StarterTruck", Child(go, "StarterTruck"));
        Set(node, "m_UpgradedTruck", Child(go, "UpgradedTruck"));
        LockIcon lockIcon = Child<LockIcon>(go, "Lock");
        Set(lockIcon, "m_LockIcon", Child<AlriLix>(lockIcon.gameObject, "LockSprite"));
        Set(lockIcon, "m_ParticleSystem", Child<ParticleSystem>(lockIcon.gameObject, "Unlock"));
        Set(node, "m_Lock", lockIcon);
        ChestBubble bubble = Child<ChestBubble>(go, "ChestBubble");
        Set(bubble, "m_Chest", Quad(bubble.gameObject, "Chest"));
        bubble.gameObject.SetActive(false);
        Set(node, "m_ChestBubble", bubble);
        ParticleSystem sparkles = Child<ParticleSystem>(go, "Sparkles");
        sparkles.gameObject.SetActive(false);
        Set(node, "m_Sparkles", sparkles);
        return node;
    }

    /// <summary>
    /// Fills the MainMenu scene when the flow loads it: the view, the map manager with a node per area, progression
    /// prop groups, an evolution group, the star counter, the touch blocker, and the payoff context with its states.
    /// </summary>
    static Map FillMainMenuScene(params string[] characters)
    {
        Map map = new Map();
        OnLoad("MainMenu", true, scene =>
        {
            GameObject root = new GameObject("MainMenuView");
            root.SetActive(false);
            SceneManager.MoveGameObjectToScene(root, scene);
            map.View = root.AddComponent<MainMenuView>();

            GameObject world = Child(root, "WorldMap");
            map.Manager = world.AddComponent<MainMenuManager>();
            Set(map.Manager, "m_Scene", root);
            for (int i = 0; i < characters.Length; i++)
                map.Nodes[characters[i]] = Node(world, characters[i], new Vector3(-200f + 150f * i, 0f, 0f));

            // Progression props of the first area, for its levels 1 and 3.
            GameObject anchor = Child(world, "Props_" + characters[0]);
            anchor.transform.position = new Vector3(40f, 80f, 0f);
            var props = new List<Transform>();
            foreach (int level in new[] { 0, 2 })
            {
                ProgressionPropGroup group = Child<ProgressionPropGroup>(anchor, "Level" + (level + 1));
                Set(group, "m_LevelIndex", level);
                ProgressionProp prop = Child<ProgressionProp>(group.gameObject, "Prop");
                Quad(prop.gameObject, "Visual");
                Set(group, "m_Props", new List<ProgressionProp> { prop });
                props.Add(prop.transform);
            }
            map.Level1Prop = props[0];
            map.Level3Prop = props[1];
            var areaGroups = new List<WorldMapEvolutionPropGroup.AreaGroup>
            {
                new WorldMapEvolutionPropGroup.AreaGroup { m_CharacterId = characters[0], m_GroupAnchor = anchor.transform },
            };
            Set(map.Manager, "m_AreaPropGroups", areaGroups);

            // An evolution group revealed by the first monument: a balloon slides in.
            GameObject evolution = Child(world, "Evolution");
            Set(map.Manager, "m_WorldMapEvolution", evolution);
            WorldMapEvolutionPropGroup evolutionGroup = Child<WorldMapEvolutionPropGroup>(evolution, "Monument1");
            Set(evolutionGroup, "m_MonumentRevealNumber", 1);
            map.Balloon = Child<SlideInEvolutionProp>(evolutionGroup.gameObject, "Balloon");
            map.Balloon.transform.position = new Vector3(300f, 200f, 0f);
            map.BalloonStart = Child(evolution, "BalloonStart").transform;
            map.BalloonStart.position = new Vector3(900f, 200f, 0f);
            Set(map.Balloon, "m_StartPosition", map.BalloonStart);
            Set(evolutionGroup, "m_Props", new List<WorldMapEvolutionProp> { map.Balloon });

            GameObject starCounter = Child(root, "StarCounter");
            map.Stars = starCounter.AddComponent<StarCounter>();
            Set(map.Stars, "m_Anchor", Child(starCounter, "Anchor"));
            Set(map.Stars, "m_Amount", Child<TMPro.TextMeshPro>(starCounter, "Amount"));
            Set(map.Stars, "m_AssetRenderers", new List<Renderer> { Quad(starCounter, "Star") });
            Set(map.Stars, "m_Button", Button(starCounter, "Button", new Vector3(400f, 300f, 0f)));
            Set(map.Manager, "m_StarCounter", map.Stars);

            map.Blocker = Child<TouchBlocker>(root, "TouchBlocker");
            Set(map.Manager, "m_TouchBlocker", map.Blocker);
            StoreLauncher store = Child<StoreLauncher>(root, "StoreLauncher");
            Set(store, "m_StarCounter", map.Stars);
            Set(map.Manager, "m_StoreLauncher", store);

            GameObject context = Child(root, "Context");
            map.Context = context.AddComponent<MainMenuContext>();
            Set(map.Context, "m_DefaultCharacterToShow", characters[0]);
            Set(map.Context, "m_StarCounter", map.Stars);
            Set(map.Context, "m_CloudMonumentNumber", 1);
            for (int i = 0; i < StateChain.Length; i++)
            {
                MainMenuState state = (MainMenuState)Child(context, StateChain[i]).AddComponent(StateType(StateChain[i]));
                state.m_MainMenuStateId = StateChain[i];
                state.m_NextMainMenuStateId = i + 1 < StateChain.Length ? StateChain[i + 1] : null;
                state.m_OnStateBegin = s => map.StatesRun.Add(s.StateId);
                if (state is MainMenuMonumentRevealState) Set(state, "m_Locations", areaGroups);
                if (state is MainMenuChestFlyOverState)
                {
                    Set(state, "m_MenuNodes", new List<MainMenuNode>(map.Nodes.Values));
                    Set(state, "m_PlaneStartAnchor", Child(context, "PlaneStart").transform);
                    Set(state, "m_PlaneEndAnchor", Child(context, "PlaneEnd").transform);
                    Get<Transform>(state, "m_PlaneEndAnchor").position = new Vector3(1200f, 300f, 0f);
                    LetterBox letterBox = Child<LetterBox>(context, "LetterBox");
                    Set(letterBox, "m_TopPanel", Child<UIPanel>(letterBox.gameObject, "Top"));
                    Set(letterBox, "m_BotPanel", Child<UIPanel>(letterBox.gameObject, "Bottom"));
                    Quad(Get<UIPanel>(letterBox, "m_TopPanel").gameObject, "Bar");
                    Quad(Get<UIPanel>(letterBox, "m_BotPanel").gameObject, "Bar");
                    Set(state, "m_LetterBox", letterBox);
                }
                if (state is MainMenuAllStarsCollectedState)
                {
                    Set(state, "m_FireworkParticles", new[] { Child<ParticleSystem>(state.gameObject, "Firework") });
                    Set(state, "m_SparkleParticles", new[] { Child<ParticleSystem>(state.gameObject, "Sparkle") });
                }
            }

            Set(map.View, "m_MainMenu", map.Manager);
            Set(map.View, "m_MainMenuContext", map.Context);
            Set(map.View, "m_RemoveAdsButton", Button(root, "RemoveAds", new Vector3(-400f, 300f, 0f)));
            Set(map.View, "m_CreativityLabButton", LabButton(root));
            Child<MainMenuVoiceOverEventHandler>(root, "MainMenuVO");
            map.Ambient = new Ambient(scene);
            root.SetActive(true);
        });
        return map;
    }

    /// <summary>The creativity lab button the view hides its toasty through when it leaves.</summary>
    static CreativityLabButton LabButton(GameObject root)
    {
        GameObject go = Child(root, "CreativityLab");
        CreativityLabButton lab = go.AddComponent<CreativityLabButton>();
        Set(lab, "m_Button", Button(go, "Button", new Vector3(400f, -300f, 0f)));
        Set(lab, "m_ButtonAnchor", Child(go, "ButtonAnchor").transform);
        Set(lab, "m_NotificationBall", Child(go, "Notification"));
        Set(lab, "m_NotificationText", Child<TextMesh>(go, "NotificationText"));
        Set(lab, "m_TouchBlocker", Child(go, "LabBlocker"));
        Set(lab, "m_BerrykinPanel", Child<UIPanel>(go, "BerrykinPanel"));
        Set(lab, "m_BerrykinAnchor", Child(go, "BerrykinAnchor").transform);
        return lab;
    }

    static Type StateType(string id)
    {
        switch (id)
        {
            case "FTUX_STATE": return typeof(MainMenuFTUXState);
            case "ZOOM_IN_STATE": return typeof(MainMenuZoomInState);
            case "WAIT_FOR_TRANSITION_STATE": return typeof(MainMenuWaitForTransitionState);
            case "MONUMENT_REVEAL_STATE": return typeof(MainMenuMonumentRevealState);
            case "AREA_COMPLETE_STATE": return typeof(MainMenuAreaCompleteState);
            case "DIALOGUE_STATE": return typeof(MainMenuDialogueState);
            case "OVERALL_EVOLUTION_STATE": return typeof(MainMenuOverallEvolutionRevealState);
            case "CHEST_FLY_OVER_STATE": return typeof(MainMenuChestFlyOverState);
            case "REVEAL_ALL_AREAS_STATE": return typeof(MainMenuRevealAllAreasState);
            case "ALL_AREAS_COMPLETE_STATE": return typeof(MainMenuAllAreasCompleteState);
            case "ALL_STARS_COLLECTED_STATE": return typeof(MainMenuAllStarsCollectedState);
            default: return typeof(MainMenuEndState);
        }
    }

    #endregion

    #region Services and progress

    /// <summary>Completes levels (stars each) and saves, as the game does at a level's end.</summary>
    static void Complete(eCharacterId character, int levels, int stars)
    {
        for (int i = 0; i < levels; i++) AchievementManager.Instance.CompleteLevel(character, i, stars);
        SaveManager.Instance.Save();
    }

    static Map OpenMap()
    {
        Map map = FillMainMenuScene("STRAWBERRY", "LEMON");
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU"));
        Seconds(3f);
        return map;
    }

    #endregion

    [Fact]
    public void OpenWorldMap_ShowsSavedProgress_AndRunsStateMachineFromFtux()
    {
        Launch();
        Complete(eCharacterId.STRAWBERRY, 6, 3);
        Complete(eCharacterId.LEMON, 2, 2);
        SaveManager.Instance.Save(StarCounter.DISPLAYED_STAR_COUNT_KEY, 22);
        SaveManager.Instance.Save(MainMenuManager.AREA_HAS_BEEN_REVEALED_KEY, true);

        Map map = OpenMap();

        Assert.Equal(View.eStateId.OPENED, map.View.State);
        // Every state runs once, in the serialized order (AREA_COMPLETE's OnBegin skips the base call that reports it).
        Assert.Equal(Array.FindAll(StateChain, id => id != "AREA_COMPLETE_STATE"), map.StatesRun);
        Assert.Null(map.Context.CurrentState);
        Assert.Equal(LevelIcon.eLevelState.COMPLETE, map.Nodes["STRAWBERRY"].MainMenuLevelIcon.LevelState);
        Assert.Equal(LevelIcon.eLevelState.TO_DO, map.Nodes["LEMON"].MainMenuLevelIcon.LevelState);
        Assert.Equal("22", Get<TMPro.TextMeshPro>(map.Stars, "m_Amount").text);
        Assert.False(map.Blocker.gameObject.activeSelf);
    }

    [Fact]
    public void TapUnlockedArea_PlaysItsVO_AndGoesToItsSubMap()
    {
        AudioClip name = AudioClip.Create("COOLBREEZE_NAME", 44100, 1, 44100, false);
        PlaceVO("COOLBREEZE_NAME", name);
        Launch();
        Complete(eCharacterId.STRAWBERRY, 3, 3);
        SaveManager.Instance.Save(MainMenuManager.AREA_HAS_BEEN_REVEALED_KEY, true);
        Map map = OpenMap();

        Tap(map.Nodes["STRAWBERRY"].transform.position);
        Frames(3);

        Assert.Equal("GO_TO_SUB_MAP_STRAWBERRY", FlowManager.Instance.LastUsedActionKey);
        Assert.Same(name, AudioManager.Instance.NarratorAudioSource.clip);
        Assert.True(AudioManager.Instance.NarratorAudioSource.isPlaying);
        Seconds(2f);
        Assert.Equal("SUB_MAP", FlowManager.Instance.CurrentViewNode.Key);
    }

    [Fact]
    public void BackFromASubMap_TheWorldMapOpensOnTheLocationLastTapped()
    {
        Launch();
        Complete(eCharacterId.STRAWBERRY, 6, 3);
        Complete(eCharacterId.LEMON, 1, 3);
        SaveManager.Instance.Save(MainMenuManager.AREA_HAS_BEEN_REVEALED_KEY, true);
        Map map = OpenMap();
        Tap(map.Nodes["LEMON"].transform.position);
        Seconds(2f);
        Assert.Equal("GO_TO_SUB_MAP_LEMON", FlowManager.Instance.LastUsedActionKey);

        map = OpenMap();
        Assert.Equal(map.Nodes["LEMON"].transform.position, map.Manager.GetLastClickLocationPosition());
    }

    [Fact]
    public void TapAreaWhosePackIsNotBought_OpensTheStoreForIt()
    {
        // The shipped catalogue gives every area's truck in the free pack, so no area is ever sold: this rule needs
        // a catalogue where the lemon area is sold (its truck is not in the free pack).
        Resources.Place(PackDefinition.CATALOGUE_PATH, new TextAsset(
            "{ \"Packs\": [ { \"Name\": \"FREE_PACK\", \"IsFree\": true, \"Items\": [\"StrawberryTruck\"], \"Unlocks\": [] }," +
            " { \"Name\": \"LemonTruck\", \"IsFree\": false, \"Items\": [\"LemonTruck\"], \"Unlocks\": [] } ] }"));
        Launch();
        Complete(eCharacterId.STRAWBERRY, 3, 3);
        SaveManager.Instance.Save(MainMenuManager.AREA_HAS_BEEN_REVEALED_KEY, true);
        Map map = OpenMap();
        Assert.True(map.Nodes["LEMON"].IsLocked);

        Tap(map.Nodes["LEMON"].transform.position);
        Frames(5);

        Assert.Equal("GO_TO_STORE", FlowManager.Instance.LastUsedActionKey);
        Assert.Equal("STORE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Equal("MAIN_MENU", FlowManager.Instance.LastActiveViewKey);
    }

    /// <summary>Drops the achievements in memory and reads them back from the save, as at the next launch.</summary>
    static void Relaunch()
    {
        typeof(AchievementManager).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        AchievementManager.Instance.Initialize();
    }

    [Fact]
    public void Payoff_RevealsMonumentEvolutionAndChest_InOrder_AndSavesThem()
    {
        Launch();
        Complete(eCharacterId.STRAWBERRY, 3, 3);
        SaveManager.Instance.Save(MainMenuManager.AREA_HAS_BEEN_REVEALED_KEY, true);
        MonumentRewardInfo monument = AchievementManager.Instance.GetMonumentByIndex(eCharacterId.STRAWBERRY, 0);
        ChestRewardInfo chest = AchievementManager.Instance.GetChestRewardsForCharacter(eCharacterId.STRAWBERRY)[0];
        Map map = FillMainMenuScene("STRAWBERRY", "LEMON");
        var rewards = new Dictionary<string, object>
        {
            { MainMenuView.SUPPLY_REWARD_INFO_PARAM_KEY, chest }, { MainMenuView.MONUMENT_REWARD_INFO_PARAM_KEY, monument },
        };
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU_PAYOFF", rewards));
        Frames(3);
        Transform level3 = map.Level3Prop;
        Assert.NotEqual(Vector3.zero, level3.localPosition);       // held back (moved off) until its reveal
        Assert.Equal(map.BalloonStart.position, map.Balloon.transform.position);
        Seconds(6f);

        // The monument is revealed; the game ships no monument dialogue, so the payoff goes on past the dialogue state.
        Assert.Equal(new[] { "FTUX_STATE", "ZOOM_IN_STATE", "WAIT_FOR_TRANSITION_STATE", "MONUMENT_REVEAL_STATE", "DIALOGUE_STATE" }, map.StatesRun.GetRange(0, 5));
        Assert.Equal(Vector3.zero, level3.localPosition);
        Assert.Equal(Vector3.one, level3.localScale);
        Seconds(15f);

        Assert.Equal(Array.FindAll(StateChain, id => id != "AREA_COMPLETE_STATE"), map.StatesRun);
        Assert.Null(map.Context.CurrentState);
        Assert.Equal(new Vector3(300f, 200f, 0f), map.Balloon.transform.position);   // slid in
        Assert.True(map.Nodes["STRAWBERRY"].ChestBubble.gameObject.activeSelf);      // the dropped chest waits at its node
        Assert.Equal("Sunny", map.Context.m_MainMenuSFXTag);
        Camera camera = CameraManager.Instance.MainCamera;                           // shaken at the monument, then zoomed back
        Assert.NotNull(camera.GetComponent<CameraShake>());
        Assert.Equal(384f, camera.orthographicSize, 2);
        Assert.Equal(new Vector3(0f, 0f, camera.transform.position.z), camera.transform.position);
        Relaunch();
        Assert.True(AchievementManager.Instance.GetMonumentByIndex(eCharacterId.STRAWBERRY, 0).Achievement.IsCompleted);
        Assert.False(AchievementManager.Instance.HasPlayedDialogue(eCharacterId.STRAWBERRY, "Monument1"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AllAreasAndAllStars_RunTheirPayoff_WithoutADialogueTheGameDoesNotHold(bool allStarsDialoguePlayed)
    {
        Launch();
        foreach (eCharacterId character in eCharacterId.STRAWBERRY.Values) Complete(character, AchievementManager.Instance.GetNumberOfLevels(character), 3);
        if (allStarsDialoguePlayed) AchievementManager.Instance.SaveDialogueCutscene(eCharacterId.STRAWBERRY, "AllStarsCollected");
        SaveManager.Instance.Save(MainMenuManager.AREA_HAS_BEEN_REVEALED_KEY, true);
        int cutscenes = 0;
        OnLoad("DialogueCutscene", false, scene => cutscenes++);
        Map map = OpenMap();

        Seconds(20f);                                                                // fireworks, then sparkles
        Assert.Equal(1, map.StatesRun.FindAll(s => s == "ALL_AREAS_COMPLETE_STATE").Count);
        Assert.Equal(1, map.StatesRun.FindAll(s => s == "ALL_STARS_COLLECTED_STATE").Count);
        Assert.Equal("END_STATE", map.StatesRun[map.StatesRun.Count - 1]);
        Assert.Equal(0, cutscenes);
        Assert.True(SaveManager.Instance.Load(MainMenuManager.ALL_AREAS_COMPLETED_KEY, false));
        Assert.True(SaveManager.Instance.Load(MainMenuManager.ALL_STARS_COLLECTED, false));
    }

    /// <summary>The map's ambient props, as the scene holds them (the tests host them beside the map).</summary>
    class Ambient
    {
        public Transform Beam, Cart;
        public ParticleSystem Ferris;
        public Renderer LavaBorder, Smoke;
        public SignFlash Sign;
        public AlriLix SignSprite;

        public Ambient(Scene scene)
        {
            GameObject root = new GameObject("Ambient");
            root.SetActive(false);
            SceneManager.MoveGameObjectToScene(root, scene);
            LighthouseLight light = Child<LighthouseLight>(root, "Lighthouse");
            Beam = Child(light.gameObject, "Beam").transform;
            Set(light, "m_LightAnchor", Beam);
            Set(light, "m_Speed", 2f);

            RollerCoaster coaster = Child<RollerCoaster>(root, "RollerCoaster");
            BezierPath track = Child<BezierPath>(coaster.gameObject, "Track");
            Set(track, "m_Points", new List<Vector3> { Vector3.zero, new Vector3(100f, 100f, 0f), new Vector3(200f, 100f, 0f), new Vector3(300f, 0f, 0f) });
            Cart = Child(coaster.gameObject, "Cart").transform;
            Quad(Cart.gameObject, "Body");
            Set(coaster, "m_Path", track);
            Set(coaster, "m_Cart", Cart.gameObject);
            Set(coaster, "m_FadeTime", 0.5f);
            Set(coaster, "m_TimeForTrack", 4f);
            Set(coaster, "m_TimeBetweenTracks", 1f);

            FerrisWheelParticles wheel = Child<FerrisWheelParticles>(root, "FerrisWheel");
            Type groupType = typeof(FerrisWheelParticles).GetNestedType("ParticleGroup", BindingFlags.NonPublic);
            object group = Activator.CreateInstance(groupType);
            Ferris = Child<ParticleSystem>(wheel.gameObject, "Lights");
            groupType.GetField("Particles").SetValue(group, new List<ParticleSystem> { Ferris });
            groupType.GetField("Size").SetValue(group, 12f);
            var groups = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(groupType));
            groups.Add(group);
            Set(wheel, "m_ParticleGroups", groups);

            LavaRiver lava = Child<LavaRiver>(root, "LavaRiver");
            AlriLix border = Child<AlriLix>(lava.gameObject, "Border");
            LavaBorder = border.GetComponent<MeshRenderer>();
            LavaBorder.sharedMaterial = new Material(Shader.Find("TelraTia/Unlit Transparent"));
            Set(lava, "m_RiverBorderSprites", new List<AlriLix> { border });
            Set(lava, "m_ColorRampTexture", new Texture2D(4, 1));
            Set(lava, "m_ColorRampShader", Shader.Find("TelraTia/Color Ramp Alpha"));

            VolcanoSmoke smoke = Child<VolcanoSmoke>(root, "VolcanoSmoke");
            Smoke = Quad(smoke.gameObject, "Smoke");
            Smoke.sharedMaterial.SetFloat("_TimeX", 0f);
            Set(smoke, "m_Renderer", Smoke);
            foreach (string anchor in new[] { "m_TopAnchor", "m_BottomAnchor", "m_TopClipAnchor", "m_BottomClipAnchor" })
                Set(smoke, anchor, Child(smoke.gameObject, anchor).transform);

            Sign = Child<SignFlash>(root, "Sign");
            SignSprite = Child<AlriLix>(Sign.gameObject, "SignSprite");
            SignSprite.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("TelraTia/Unlit Transparent"));
            Set(Sign, "m_SignSprite", SignSprite);
            root.SetActive(true);
        }
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(3, true)]
    public void Props_ReachTheSavedProgressState_AndTheMapAnimates(int levelsDone, bool monumentUnlocked)
    {
        Launch();
        Complete(eCharacterId.STRAWBERRY, levelsDone, 2);
        if (monumentUnlocked) AchievementManager.Instance.GetMonumentByIndex(eCharacterId.STRAWBERRY, 0).Achievement.IsCompleted = true;
        AchievementManager.Instance.OnRewardInfoUpdated();
        Relaunch();
        Map map = OpenMap();
        Ambient ambient = map.Ambient;

        Transform level1 = map.Level1Prop, level3 = map.Level3Prop;
        Assert.Equal(Vector3.zero, level1.localPosition);
        Assert.Equal(levelsDone >= 3, level3.localPosition == Vector3.zero);      // not yet earned: moved off the map
        Assert.Equal(monumentUnlocked ? new Vector3(300f, 200f, 0f) : map.BalloonStart.position, map.Balloon.transform.position);

        // Ambient props run on their own, and hold still while the game is paused.
        Assert.Equal(12f, ambient.Ferris.main.startSize.constant);
        Assert.True(ambient.Ferris.isPlaying);
        Assert.Same(Shader.Find("TelraTia/Color Ramp Alpha"), ambient.LavaBorder.material.shader);
        Vector3 cart = ambient.Cart.position, beam = ambient.Beam.localScale;
        ambient.Sign.Flash();
        Seconds(0.4f);
        Assert.NotEqual(cart, ambient.Cart.position);
        Assert.NotEqual(beam, ambient.Beam.localScale);
        Assert.Equal(Time.time, ambient.Smoke.material.GetFloat("_TimeX"), 3);
        Assert.InRange(ambient.SignSprite.transform.localScale.x, 1.01f, 1.0201f);   // flashed up, on its way back
        PauseManager.Instance.Pause();
        cart = ambient.Cart.position;
        beam = ambient.Beam.localScale;
        Seconds(0.5f);
        Assert.Equal(cart, ambient.Cart.position);
        Assert.Equal(beam, ambient.Beam.localScale);
    }

    [Fact]
    public void StarMenu_ListsEachCharactersChests_ClosedAffordableOrOpen()
    {
        Launch();
        Complete(eCharacterId.STRAWBERRY, 3, 3);                                 // 9 stars
        Complete(eCharacterId.LEMON, 1, 1);                                      // 1 more
        List<ChestRewardInfo> strawberry = AchievementManager.Instance.GetChestRewardsForCharacter(eCharacterId.STRAWBERRY);
        List<ChestRewardInfo> lemon = AchievementManager.Instance.GetChestRewardsForCharacter(eCharacterId.LEMON);
        foreach (ChestRewardInfo chest in new[] { strawberry[0], strawberry[1], lemon[0] })
        {
            chest.HasBeenDelivered = true;
            AchievementManager.Instance.AssignChestRewardCost(chest);          // 4, 8, 12 stars
        }
        strawberry[0].Achievement.IsCompleted = true;                            // opened
        AchievementManager.Instance.OnRewardInfoUpdated();
        SaveManager.Instance.Save(MainMenuManager.AREA_HAS_BEEN_REVEALED_KEY, true);
        Relaunch();
        Map map = OpenMap();

        var icons = new Dictionary<string, ChestIcon[]>();
        OnLoad("StarMenuPopup", true, scene =>
        {
            GameObject root = new GameObject("StarMenuPopup");
            root.SetActive(false);
            SceneManager.MoveGameObjectToScene(root, scene);
            StarMenuPopup popup = root.AddComponent<StarMenuPopup>();
            Set(popup, "m_Panel", Child<UIPanel>(root, "Panel"));
            Set(popup, "m_OutlineText", Child<TextMesh>(root, "Title"));
            Set(popup, "m_BlurryBackground", Child<MeshRenderer>(root, "Blur"));
            CharacterChestList list = Child<CharacterChestList>(root, "Chests");
            var infos = new List<CharacterChestInfo>();
            foreach (string character in new[] { "STRAWBERRY", "LEMON" })
            {
                CharacterChestInfo info = Child<CharacterChestInfo>(list.gameObject, character);
                Set(info, "m_CharacterId", character);
                var chests = new List<ChestIcon>();
                for (int i = 0; i < 2; i++)
                {
                    ChestIcon icon = Child<ChestIcon>(info.gameObject, "Chest" + i);
                    foreach (string visual in new[] { "m_NoChestVisual", "m_ClosedChestVisual", "m_OpenChestVisual" }) Set(icon, visual, Child(icon.gameObject, visual));
                    ChestFlag flag = Child<ChestFlag>(icon.gameObject, "Flag");
                    Set(flag, "m_CountText", Child<TextMesh>(flag.gameObject, "Count"));
                    Set(icon, "m_Flag", flag);
                    Set(icon, "m_AvailableRays", Child<GodRays>(icon.gameObject, "Rays"));
                    chests.Add(icon);
                }
                Set(info, "m_Chests", chests);
                icons[character] = chests.ToArray();
                infos.Add(info);
            }
            Set(list, "m_ChestInfos", infos);
            root.SetActive(true);
        });
        Tap(new Vector3(400f, 300f, 0f));                                       // the star counter
        Frames(10);

        Assert.Equal("STAR_MENU_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Equal("OPEN", State(icons["STRAWBERRY"][0]));
        Assert.Equal("AFFORDABLE 8", State(icons["STRAWBERRY"][1]));           // 10 stars >= 8
        Assert.Equal("CLOSED 12", State(icons["LEMON"][0]));
        Assert.Equal("NONE", State(icons["LEMON"][1]));
    }

    static string State(ChestIcon icon)
    {
        if (Get<GameObject>(icon, "m_OpenChestVisual").activeSelf) return "OPEN";
        if (!Get<GameObject>(icon, "m_ClosedChestVisual").activeSelf) return "NONE";
        ChestFlag flag = Get<ChestFlag>(icon, "m_Flag");
        return (Get<GodRays>(icon, "m_AvailableRays").gameObject.activeSelf ? "AFFORDABLE " : "CLOSED ") + Get<TextMesh>(flag, "m_CountText").text;
    }
}
