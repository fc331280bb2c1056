// World-map evolution and progression props and the Swrve, Chartboost, age-gate and
// marketing views, run through the game's own classes. The MainMenu scene is filled from sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Billing;
using TelraTia.AgeGates.Legacy.Views;
using TelraTia.Swrve.Advertisements;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.CyteTec;
using Xunit;

public class PropsAndAdsTests : World, IDisposable
{
    public PropsAndAdsTests()
    {
        BillingClient.TestReset();
    }

    // Puts back the ad statics these jobs change, so other tests start as a fresh session would
    void IDisposable.Dispose()
    {
        string documents = Path.Combine(Application.persistentDataPath, "DataServer");
        if (Directory.Exists(documents)) Directory.Delete(documents, true);
        CBWrapper.Initialize(false);
        AdWrapper<SwrveWrapper>.Instance.Clear();
        BillingClient.TestReset();
        Dispose();
    }

    #region World map scene

    /// <summary>What a prop shows, as the player would see it: hidden/first state, mid-reveal, revealed/second state, ambient motion.</summary>
    class Probe
    {
        public Func<bool> First, Revealing, Second, Ambient;
    }

    class Map
    {
        public MainMenuContext Context;
        public MainMenuManager Manager;
        public Probe Probe;
        public PropParallax Parallax;
        public Renderer Rain;
    }

    static MeshRenderer Visual(GameObject go, float size = 100f)
    {
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(size, size, 0f)) };
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("TelraTia/Unlit Transparent"));
        return r;
    }

    /// <summary>An animated prop: its controller holds the named clips, the first one its idle (World.Animated plays none at start).</summary>
    static new PelviMex Animated(GameObject go, params string[] clipNames)
    {
        AnimationClip[] clips = clipNames.Select(n => new AnimationClip { name = n, length = 1f }).ToArray();
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips, speedParameter = PelviMex.SPEED_PARAMETER_ID };
        PelviMex pelviMex = go.AddComponent<PelviMex>();
        Set(pelviMex, "m_DefaultAnimations", new[] { clips[0] });
        return pelviMex;
    }

    static float Alpha(Renderer r)
    {
        return r.material.color.a;
    }

    /// <summary>Builds one prop of the kind in the world map, where the scene file puts it: evolution props in an
    /// evolution group revealed by the first monument, progression props in the area's level-3 group.</summary>
    static Probe BuildProp(string kind, GameObject evolutionGroup, GameObject levelGroup, List<WorldMapEvolutionProp> evolution, List<ProgressionProp> progression)
    {
        GameObject go = Child(kind.EndsWith("Progression") ? levelGroup : evolutionGroup, kind);
        switch (kind)
        {
            case "Rain":
            {
                RainEvolutionProp rain = go.AddComponent<RainEvolutionProp>();
                GameObject scroller = Child(go, "Scroller");
                ParallaxScrollController controller = scroller.AddComponent<ParallaxScrollController>();
                MeshRenderer drops = Visual(Child(scroller, "Drops"));
                Set(controller, "m_ParallaxScrollers", new List<ParallaxTextureScroller> { drops.gameObject.AddComponent<ParallaxTextureScroller>() });
                Set(rain, "m_ScrollingRain", controller);
                Set(rain, "m_Duration", 1f);
                evolution.Add(rain);
                return new Probe
                {
                    First = () => scroller.activeSelf && Alpha(drops) == 1f,
                    Revealing = () => scroller.activeSelf && Alpha(drops) > 0f && Alpha(drops) < 1f,
                    Second = () => !scroller.activeSelf || Alpha(drops) == 0f,
                };
            }
            case "Rainbow":
            {
                RainbowEvolutionProp rainbow = go.AddComponent<RainbowEvolutionProp>();
                MeshRenderer arc = Visual(Child(go, "Arc"));
                Material original = arc.sharedMaterial;
                Set(rainbow, "m_Visual", arc.gameObject);
                Set(rainbow, "m_Mask", new Texture2D(4, 4));
                Set(rainbow, "m_Time", 1f);
                evolution.Add(rainbow);
                return new Probe
                {
                    First = () => !arc.gameObject.activeSelf,
                    Revealing = () => arc.gameObject.activeSelf && arc.sharedMaterial.shader == Shader.Find("TelraTia/Alpha Cutoff")
                        && arc.sharedMaterial.GetFloat("_AlphaCutoff") > 0f && arc.sharedMaterial.GetFloat("_AlphaCutoff") < 1f,
                    Second = () => arc.gameObject.activeSelf && arc.sharedMaterial == original,
                };
            }
            case "Rising":
            {
                RisingEvolutionProp rising = go.AddComponent<RisingEvolutionProp>();
                MeshRenderer tower = Visual(Child(go, "Tower"));
                Material original = tower.sharedMaterial;
                Set(rising, "m_RisingComponent", tower.gameObject);
                Set(rising, "m_ScalePunchAmount", new Vector3(0.2f, 0.2f, 0f));
                evolution.Add(rising);
                return new Probe
                {
                    First = () => !tower.gameObject.activeSelf,
                    Revealing = () => tower.gameObject.activeSelf && tower.transform.localPosition.y < -1f
                        && tower.material.shader == Shader.Find("TelraTia/Clip Height Alpha"),
                    Second = () => tower.gameObject.activeSelf && Mathf.Abs(tower.transform.localPosition.y) < 0.01f && tower.sharedMaterial == original,
                };
            }
            case "Disappearing":
            {
                DisappearingEvolutionProp cloud = go.AddComponent<DisappearingEvolutionProp>();
                MeshRenderer body = Visual(Child(go, "Cloud"));
                Set(cloud, "m_Direction", Child(evolutionGroup, "CloudExit", 400f).transform);
                return Track(evolution, cloud, new Probe
                {
                    First = () => body.enabled && Alpha(body) == 1f && cloud.transform.position.x == 0f,
                    Revealing = () => body.enabled && cloud.transform.position.x > 1f && cloud.transform.position.x < 399f && Alpha(body) < 1f,
                    Second = () => !body.enabled || (Alpha(body) == 0f && cloud.transform.position.x == 400f),
                });
            }
            case "Eagle":
            {
                EagleEvolutionProp eagle = go.AddComponent<EagleEvolutionProp>();
                GameObject bird = Child(go, "Bird", 0f, 300f);
                Animated(bird, "Hidden_Idle", "Flying");
                BezierPath path = Child(go, "Path").AddComponent<BezierPath>();
                Set(path, "m_Points", new List<Vector3> { new Vector3(-400f, 300f, 0f), new Vector3(-100f, 500f, 0f), new Vector3(100f, 500f, 0f), new Vector3(400f, 300f, 0f) });
                Transform offScreen = Child(go, "OffScreen", 3000f, 3000f).transform;
                Set(eagle, "m_Eagle", bird);
                Set(eagle, "m_Path", path);
                Set(eagle, "m_OffScreen", offScreen);
                Set(eagle, "m_TimeForTrack", 2f);
                Set(eagle, "m_TimeBetweenTracks", 1f);
                Vector3 last = Vector3.zero;
                Func<bool> flying = () =>
                {
                    Vector3 now = bird.transform.position;
                    bool moved = now != last && now != offScreen.position && now.y >= 299f;
                    last = now;
                    return moved && bird.GetComponent<PelviMex>().CurrentAnimation == "Flying";
                };
                return Track(evolution, eagle, new Probe
                {
                    First = () => bird.transform.position == offScreen.position,
                    Revealing = flying,
                    Second = () => bird.transform.position != offScreen.position,
                    Ambient = flying,
                });
            }
            case "Plane":
            {
                PlaneEvolutionProp plane = go.AddComponent<PlaneEvolutionProp>();
                Set(plane, "m_PlaneStartAnchor", Child(go, "PlaneStart", -300f, 400f).transform);
                Set(plane, "m_PlaneEndAnchor", Child(go, "PlaneEnd", 300f, 400f).transform);
                Func<PelviMex> flying = () => go.GetComponentInChildren<PelviMex>();
                return Track(evolution, plane, new Probe
                {
                    First = () => flying() == null,
                    Revealing = () => flying() != null && flying().transform.position.x > -299f && flying().transform.position.x < 299f,
                    Second = () => flying() == null,
                    Ambient = () => flying() != null,
                });
            }
            case "Seagull":
            {
                SeagulParticleEvolutionProp gulls = go.AddComponent<SeagulParticleEvolutionProp>();
                GameObject flock = Child(go, "Flock");
                flock.SetActive(false);
                ParticleSystem particles = flock.AddComponent<ParticleSystem>();
                ParticleSystem.MainModule main = particles.main;
                main.playOnAwake = false;
                main.loop = false;
                main.duration = 2f;
                flock.SetActive(true);
                Set(gulls, "m_BirdParticleSystems", new List<ParticleSystem> { particles });
                return Track(evolution, gulls, new Probe
                {
                    First = () => !particles.isPlaying,
                    Revealing = () => particles.isPlaying,
                    Second = () => !particles.isPlaying,
                    Ambient = () => particles.isPlaying,
                });
            }
            case "AnimatedProgression":
            {
                AnimatedProgressionProp tree = go.AddComponent<AnimatedProgressionProp>();
                PelviMex animator = Animated(Child(go, "Tree"), "Idle", "Hidden", "Grow", "Sway");
                AnimationClip[] clips = animator.GetAnimationClips();
                Set(tree, "m_HiddenAnimation", clips[1]);
                Set(tree, "m_RevealAnimation", clips[2]);
                progression.Add(tree);
                return new Probe
                {
                    First = () => animator.CurrentAnimation == "Hidden",
                    Revealing = () => animator.CurrentAnimation == "Grow",
                    Second = () => animator.CurrentAnimation != "Hidden" && tree.transform.localPosition == Vector3.zero,
                    Ambient = () => animator.CurrentAnimation == "Sway",
                };
            }
            default:
            {
                FixedMoveProgressionProp truck = go.AddComponent<FixedMoveProgressionProp>();
                Visual(Child(go, "Body"));
                Set(truck, "m_StartAnchor", Child(levelGroup, "TruckStart", -200f).transform);
                Set(truck, "m_EndAnchor", Child(levelGroup, "TruckEnd", 200f).transform);
                Set(truck, "m_LoopTime", 1f);
                go.transform.localPosition = new Vector3(-200f, 0f, 0f);
                progression.Add(truck);
                Func<bool> driving = () => Mathf.Abs(truck.transform.localPosition.y) < 0.01f
                    && truck.transform.localPosition.x > -199f && truck.transform.localPosition.x < 199f;
                return new Probe
                {
                    First = () => truck.transform.localPosition.y > 1000f,
                    Revealing = driving,
                    Second = () => Mathf.Abs(truck.transform.localPosition.y) < 0.01f,
                    Ambient = driving,
                };
            }
        }
    }

    static Probe Track(List<WorldMapEvolutionProp> props, WorldMapEvolutionProp prop, Probe probe)
    {
        props.Add(prop);
        return probe;
    }

    /// <summary>Fills the MainMenu scene the next time the flow loads it: the view, the map manager with the area's
    /// progression group, an evolution group, the rain, a parallax prop, and the payoff context with its states.</summary>
    static Map FillMainMenuScene(string kind)
    {
        Map map = new Map();
        OnLoad("MainMenu", true, scene =>
        {
            GameObject root = new GameObject("MainMenuView");
            root.SetActive(false);
            SceneManager.MoveGameObjectToScene(root, scene);
            MainMenuView view = root.AddComponent<MainMenuView>();
            GameObject world = Child(root, "WorldMap");
            map.Manager = world.AddComponent<MainMenuManager>();
            Set(map.Manager, "m_Scene", root);

            GameObject anchor = Child(world, "Props_STRAWBERRY", 500f, 200f);
            ProgressionPropGroup levelGroup = Child(anchor, "Level3").AddComponent<ProgressionPropGroup>();
            Set(levelGroup, "m_LevelIndex", 2);
            var areaGroups = new List<WorldMapEvolutionPropGroup.AreaGroup> { new WorldMapEvolutionPropGroup.AreaGroup { m_CharacterId = "STRAWBERRY", m_GroupAnchor = anchor.transform } };
            Set(map.Manager, "m_AreaPropGroups", areaGroups);
            GameObject evolution = Child(world, "Evolution");
            Set(map.Manager, "m_WorldMapEvolution", evolution);
            WorldMapEvolutionPropGroup evolutionGroup = Child(evolution, "Monument1").AddComponent<WorldMapEvolutionPropGroup>();
            Set(evolutionGroup, "m_MonumentRevealNumber", 1);
            var evolutionProps = new List<WorldMapEvolutionProp>();
            var progressionProps = new List<ProgressionProp>();
            if (kind != null) map.Probe = BuildProp(kind, evolutionGroup.gameObject, levelGroup.gameObject, evolutionProps, progressionProps);
            Set(evolutionGroup, "m_Props", evolutionProps);
            Set(levelGroup, "m_Props", progressionProps);

            // The rain over the map until the first level is done, and a hill that scrolls with the camera
            ParallaxScrollController rain = Child(world, "Rain").AddComponent<ParallaxScrollController>();
            map.Rain = Visual(Child(rain.gameObject, "Drops"));
            Set(rain, "m_ParallaxScrollers", new List<ParallaxTextureScroller> { map.Rain.gameObject.AddComponent<ParallaxTextureScroller>() });
            Set(map.Manager, "m_RainScroller", rain);
            map.Parallax = Child(world, "Hill", 100f, -200f).AddComponent<PropParallax>();
            Set(map.Parallax, "m_ParallaxRatio", 0.5f);

            TouchBlocker blocker = Child(root, "TouchBlocker").AddComponent<TouchBlocker>();
            Set(map.Manager, "m_TouchBlocker", blocker);
            GameObject removeAds = Child(root, "RemoveAds", -400f, 300f);
            removeAds.AddComponent<BoxCollider2D>();
            Set(view, "m_RemoveAdsButton", removeAds.AddComponent<UIButton>());

            GameObject context = Child(root, "Context");
            map.Context = context.AddComponent<MainMenuContext>();
            Set(map.Context, "m_DefaultCharacterToShow", "STRAWBERRY");
            Set(map.Context, "m_CloudMonumentNumber", 1);
            string[] chain = { "FTUX_STATE", "WAIT_FOR_TRANSITION_STATE", "MONUMENT_REVEAL_STATE", "OVERALL_EVOLUTION_STATE", "END_STATE" };
            Type[] types = { typeof(MainMenuFTUXState), typeof(MainMenuWaitForTransitionState), typeof(MainMenuMonumentRevealState), typeof(MainMenuOverallEvolutionRevealState), typeof(MainMenuEndState) };
            for (int i = 0; i < chain.Length; i++)
            {
                MainMenuState state = (MainMenuState)Child(context, chain[i]).AddComponent(types[i]);
                state.m_MainMenuStateId = chain[i];
                state.m_NextMainMenuStateId = i + 1 < chain.Length ? chain[i + 1] : null;
                if (state is MainMenuMonumentRevealState) Set(state, "m_Locations", areaGroups);
            }
            Set(view, "m_MainMenu", map.Manager);
            Set(view, "m_MainMenuContext", map.Context);
            root.SetActive(true);
        });
        return map;
    }

    static Map OpenMap(string kind, string action = "GO_TO_MAIN_MENU", Dictionary<string, object> parameters = null)
    {
        Map map = FillMainMenuScene(kind);
        Assert.True(FlowManager.Instance.TriggerAction(action, parameters ?? new Dictionary<string, object>()));
        for (int i = 0; i < 100 && (map.Context == null || map.Context.MainMenu == null); i++) Frames(1);
        return map;
    }

    static bool SeenWithin(float seconds, Func<bool> what)
    {
        for (float t = 0f; t < seconds; t += 1f / 30f)
        {
            Frames(1);
            if (what()) return true;
        }
        return false;
    }

    #endregion

    [Theory]
    [InlineData("Rain")]
    [InlineData("Rainbow")]
    [InlineData("Rising")]
    [InlineData("Disappearing")]
    [InlineData("Eagle")]
    [InlineData("Plane")]
    [InlineData("Seagull")]
    [InlineData("AnimatedProgression")]
    [InlineData("FixedMoveProgression")]
    public void WorldMapProps_ReachTheSavedProgressState_AndAnimateWhenRevealed(string kind)
    {
        // Two levels done, no monument: the prop shows its first (hidden) state and stays still
        Launch();
        for (int i = 0; i < 2; i++) AchievementManager.Instance.CompleteLevel(eCharacterId.STRAWBERRY, i, 2);
        SaveManager.Instance.Save();
        Map map = OpenMap(kind);
        Seconds(4f);
        Assert.Null(map.Context.CurrentState);
        Assert.True(map.Probe.First(), kind + " not in its first state");
        if (map.Probe.Ambient != null) Assert.False(SeenWithin(40f, map.Probe.Ambient), kind + " moved before its reveal");

        // The third level unlocks the first monument: the payoff reveals the prop, which animates and reports done
        Restart();
        Launch();
        AchievementManager.Instance.CompleteLevel(eCharacterId.STRAWBERRY, 2, 2);
        SaveManager.Instance.Save();
        var payoff = new Dictionary<string, object> { { MainMenuView.MONUMENT_REWARD_INFO_PARAM_KEY, AchievementManager.Instance.GetMonumentByIndex(eCharacterId.STRAWBERRY, 0) } };
        map = OpenMap(kind, "GO_TO_MAIN_MENU_PAYOFF", payoff);
        Assert.True(map.Probe.First(), kind + " not held back before its reveal");
        Assert.True(SeenWithin(10f, map.Probe.Revealing), kind + " did not animate its reveal");
        Assert.True(SeenWithin(10f, () => map.Context.CurrentState == null), "the payoff did not end: " + map.Context.CurrentState);
        Assert.True(map.Probe.Second(), kind + " not revealed");

        // Next start: the saved monument puts the prop straight in its second state, with its ambient motion
        Restart();
        Launch();
        map = OpenMap(kind);
        Frames(3);
        Assert.True(map.Probe.Second(), kind + " not in its second state");
        if (map.Probe.Ambient != null) Assert.True(SeenWithin(40f, map.Probe.Ambient), kind + " has no ambient motion");
    }

    [Fact]
    public void WorldMap_RainScrollsUntilTheFirstLevel_AndParallaxFollowsTheCamera()
    {
        Launch();
        Map map = OpenMap(null);
        Frames(3);
        Vector2 offset = map.Rain.material.GetTextureOffset("_MainTex");
        Seconds(0.5f);
        Assert.True(map.Rain.gameObject.activeInHierarchy);
        Assert.Equal(0.75f, map.Rain.material.GetTextureOffset("_MainTex").y - offset.y, 2);   // 1.5 cycles a second

        // The camera moves (the monument reveal snaps it to an area): the hill follows at half its pace
        Camera camera = CameraManager.Instance.MainCamera;
        map.Manager.SnapCameraToPosition(new Vector3(300f, 40f, 0f));
        Frames(1);
        Assert.Equal(100f + 150f, map.Parallax.transform.position.x, 2);
        Assert.Equal(-200f, map.Parallax.transform.position.y, 2);
        Assert.Equal(300f, camera.transform.position.x, 2);

        // A level done: the next map has no rain
        Restart();
        Launch();
        AchievementManager.Instance.CompleteLevel(eCharacterId.STRAWBERRY, 0, 1);
        map = OpenMap(null);
        Frames(3);
        Assert.False(map.Rain.gameObject.activeInHierarchy);
    }

    [Fact]
    public void FixedMoveProgressionProp_MovingOnAwake_FadesInThenOutAlongItsPath()
    {
        Launch();
        GameObject go = new GameObject("Boat");
        go.SetActive(false);
        MeshRenderer body = Visual(Child(go, "Body"));
        FixedMoveProgressionProp boat = go.AddComponent<FixedMoveProgressionProp>();
        Set(boat, "m_StartAnchor", new GameObject("BoatStart").transform);
        Set(boat, "m_EndAnchor", Child(new GameObject("Sea"), "BoatEnd", 400f).transform);
        Set(boat, "m_MoveOnAwake", true);
        Set(boat, "m_UseFade", true);
        go.SetActive(true);

        // 400 units at 200 a second: in sight from a twentieth of the way until the last twentieth
        Seconds(1f);
        Assert.Equal(1f, Alpha(body), 2);
        Seconds(1.2f);
        Assert.Equal(0f, Alpha(body), 2);
    }

    #region Store, ads, age gate and marketing scenes

    static readonly int OldEnough = DateTime.Now.Year - 30;
    static readonly int TooYoung = DateTime.Now.Year - 5;

    static string CurrentView
    {
        get { return FlowManager.Instance.CurrentViewNode.Key; }
    }

    static BirthYearAgeGateView Gate
    {
        get { return FlowManager.Instance.CurrentView as BirthYearAgeGateView; }
    }

    #endregion

    [Fact]
    public void Ads_SwrveInterstitialAndChartboostIntroVideo_EndInNoAd_AndTheGameGoesOn()
    {
        ServerDocument("SwrveAdvertisements", "{\"Enabled\":true,\"IntersitialsFirstRun\":true,\"TimedLocations\":[\"WorldMap\"]," +
            "\"Ads\":[{\"Location\":\"WorldMap\",\"UnpaidFrequency\":2,\"PaidFrequency\":0,\"SecondsBetweenInterstitials\":0,\"Priority\":1}]}");
        ServerDocument("Chartboost", "{\"Enabled\":true,\"IntroVideoTimeoutTime\":3,\"Locations\":{\"IntroVideo\":{\"UnpaidFrequency\":1,\"PaidFrequency\":0,\"ShowBeforeFreeLoop\":true}}}");
        StartStore();
        SaveManager.Instance.IsFirstLoopComplete = true;

        // Swrve campaigns as interstitials: a request passing the rules is handed to Swrve, which has no campaign
        AdWrapper<SwrveWrapper>.Instance.Clear();
        SwrveWrapper swrve = AdWrapper<SwrveWrapper>.Instance;
        swrve.Initialize();
        var answers = new List<bool>();
        swrve.ShowInterstitial("WorldMap", string.Empty, 1, answers.Add);
        Assert.False(Get<Dictionary<string, double>>(swrve, "m_LocationTimer").ContainsKey("WorldMap"));   // 1 is off the frequency
        swrve.ShowInterstitial("WorldMap", string.Empty, 2, answers.Add);
        Assert.True(Get<Dictionary<string, double>>(swrve, "m_LocationTimer").ContainsKey("WorldMap"));    // asked ...
        Assert.Equal(new[] { false, false }, answers);                                                      // ... no ad

        // The intro video screen asks Chartboost for its video; none comes, and the screen moves on after its timeout
        CBWrapper.Initialize(false);
        OnLoad("ChartboostIntroVideo", root => Set(root.AddComponent<ChartboostVideoView>(), "m_ActionKey", "GO_TO_MAIN_MENU"));
        LaunchAt("CHARTBOOST_INTRO_VIDEO");
        Seconds(2f);
        Assert.Equal("CHARTBOOST_INTRO_VIDEO", CurrentView);
        Seconds(1.5f);
        Assert.Equal("MAIN_MENU", CurrentView);
    }

    [Theory]
    [InlineData("pass")]
    [InlineData("fail")]
    [InlineData("warning off")]
    public void AgeGate_LegacyAdvertisementGate_SavesTheResult_AndGoesOnOrQuits(string answer)
    {
        ServerDocument("AdvertisementHelper", "{\"AdvertisementWarningEnabled\":" + (answer == "warning off" ? "false" : "true") + ",\"AdvertisementWarningFrequency\":1}");
        string config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DataServer", "Configurations.json"));
        ServerDocument("Configurations", config.Replace("\"UseMessageBox\": true", "\"UseMessageBox\": false"));
        GameObject messageBox = null;
        OnLoad("AdvertisementWarning", root =>
        {
            Child<TelraTia.AgeGates.AgeGate>(root, "Gate");
            messageBox = Child(root, "MessageBox");
            Set(root.AddComponent<AdvertisementAgeGate>(), "m_MessageBox", messageBox);
        });
        StartStore();
        ConfigurationManager.Instance.Initialize();
        AdvertisementHelper.Initialize();

        LaunchAt("ADVERTISEMENT_WARNING");
        if (answer != "warning off")
        {
            Assert.Equal("ADVERTISEMENT_WARNING", CurrentView);
            Assert.False(messageBox.activeSelf);
            Assert.True(Gate.AgeGate.gameObject.activeSelf);
            Gate.AgeGate.SubmitBirthYear(TooYoung);
            Frames(3);
            Assert.Equal(2, Gate.AgeGate.RemainingAttempts);
            for (int i = answer == "pass" ? 1 : 0; i < 2; i++) Gate.AgeGate.SubmitBirthYear(answer == "pass" ? OldEnough : TooYoung);
            Frames(15);
        }

        Assert.Equal(answer != "fail", SaveManager.Instance.Load(AdvertisementWarningView.PASSED_AGEGATE_KEY, answer == "fail"));
        Assert.Equal(answer == "fail", PlayerLoop.QuitRequested);
        if (answer != "fail") Assert.Equal("MAIN_MENU", CurrentView);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Marketing_RateThisAppPopup_RatesOnlyAfterThePassedAgeGate_AndResumesTheGame(bool passes)
    {
        UIButton rateIt = null;
        OnLoad("RateThisAppPopup", root =>
        {
            CustomRateThisAppView view = root.AddComponent<CustomRateThisAppView>();
            Set(view, "m_RateIt", rateIt = Child<UIButton>(root, "RateIt"));
            Set(view, "m_RemindLater", Child<UIButton>(root, "RemindLater", 3f));
            foreach (UIButton button in root.GetComponentsInChildren<UIButton>(true)) button.gameObject.AddComponent<BoxCollider2D>();
        });
        OnLoad("AgeGatePopup", root => root.AddComponent<BirthYearAgeGateView>());
        StartStore();
        RateThisAppManager.Instance.InitializeAppId("YOUR_STORE_APP_ID");
        LaunchAt("MAIN_MENU");

        Assert.True(RateThisAppManager.Instance.TriggerPopup());
        Frames(10);
        Assert.Equal("RATE_THIS_APP_POPUP", CurrentView);
        Assert.True(PauseManager.Instance.IsPaused);

        Tap(rateIt);
        Frames(5);
        Assert.Equal("AGE_GATE_POPUP", CurrentView);
        for (int i = 0; i < (passes ? 1 : 3); i++) Gate.AgeGate.SubmitBirthYear(passes ? OldEnough : TooYoung);
        Frames(20);

        Assert.Equal(passes, RateThisAppManager.Instance.IsAppRated);
        Assert.Equal("MAIN_MENU", CurrentView);
        Assert.False(PauseManager.Instance.IsPaused);
    }

    [Fact]
    public void Marketing_ParentsAndInfoButtons_FollowReachabilityAndTheMoreAppsButton()
    {
        ServerDocument("Chartboost", "{\"Enabled\":true,\"Locations\":{\"Parent\":{\"UnpaidFrequency\":1,\"PaidFrequency\":0}}}");
        StartStore();
        CBWrapper.Initialize(false);
        SingletonComponent<BudgeTelemetryWrapper>.PrewarmInstance();
        MoreAppsManager.Instance.Initialize("Prefabs/MoreApps/MainMenu_MoreAppsAnchor");
        LaunchAt("SPLASH");
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
        Frames(10);

        // The parents' corner shows while online, as Chartboost's "Parent" cap allows
        GameObject corner = new GameObject("ParentsCorner");
        corner.SetActive(false);
        ParentsNewsButton parents = corner.AddComponent<ParentsNewsButton>();
        corner.SetActive(true);
        Assert.True(parents.gameObject.activeSelf);
        LandanoInternetReachability.Instance.InternetIsReachableCallback("false");
        Assert.False(parents.gameObject.activeSelf);
        LandanoInternetReachability.Instance.InternetIsReachableCallback("true");
        Assert.True(parents.gameObject.activeSelf);

        // The info button sits right of the More Apps button once the world map shows it, never left of its limit
        GameObject menu = new GameObject("Menu");
        menu.SetActive(false);
        CustomInfoMenuButton info = Child<CustomInfoMenuButton>(menu, "Info", -600f);
        MeshRenderer infoAsset = Visual(Child(info.gameObject, "Asset"), 40f);
        Set(info, "m_LeftLimit", Child(menu, "LeftLimit", -500f).transform);
        Set(info, "m_XOffsetFromMoreApps", 10f);
        menu.SetActive(true);
        Frames(2);
        Assert.Equal(-600f, info.transform.position.x);
        new WorldMapMarketing().ShowMoreApps();
        MoreAppsManager.Instance.Button.transform.position = new Vector3(-300f, 0f, 0f);
        Frames(2);
        Assert.True(MoreAppsManager.Instance.IsButtonShown);
        Assert.Equal(-300f + 60f + 10f + 20f, info.transform.position.x, 2);   // the button's asset is 120 wide
        MoreAppsManager.Instance.Button.transform.position = new Vector3(-800f, 0f, 0f);
        Frames(2);
        Assert.Equal(-500f, info.transform.position.x, 2);
    }
}
