// Core framework jobs: save and load, encrypted prefs, state machines, pause, motion components, enums and singletons.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CoreTests : World
{
    // A restart: the process ends (statics go), the save folder stays.
    static void RestartGame()
    {
        Restart();
        SaveManager.m_Loaded = false;
    }

    [Fact]
    public void SaveManager_KeepsProgressAcrossRestart_AndResetGameBringsDefaults()
    {
        SaveManager.m_Loaded = false;   // a fresh launch
        SaveManager save = SaveManager.Instance;
        Frames(1);
        save.AddEncryptedKey("COINS");
        save.Save("COINS", 120);
        save.Save("VOLUME", 0.5f);
        save.SetLastPlayedLevel(eCharacterId.LEMON, new MapNode.LevelInfo(MapNode.eLevelType.NORMAL, 4));
        save.SetSubMapIntroSeen(eCharacterId.CHERRY, true);
        save.SetLastPlayedTruck(eCharacterId.ORANGE, SubMapTruck.eTruckType.UPGRADED);
        save.IsFirstLoopComplete = true;

        Assert.False(PlayerPrefs.HasKey("COINS"));   // the encrypted key lives in the save file only
        RestartGame();

        save = SaveManager.Instance;
        save.AddEncryptedKey("COINS");
        Assert.Equal(120, save.Load("COINS", 0));
        Assert.Equal(0.5f, save.Load<float>("VOLUME", 0f));
        Assert.Equal(4, save.GetLastPlayedLevel(eCharacterId.LEMON).Index);
        Assert.Equal(-1, save.GetLastPlayedLevel(eCharacterId.STRAWBERRY).Index);
        Assert.True(save.GetSubMapIntroSeen(eCharacterId.CHERRY));
        Assert.False(save.GetSubMapIntroSeen(eCharacterId.LEMON));
        Assert.Equal(SubMapTruck.eTruckType.UPGRADED, save.GetLastPlayedTruck(eCharacterId.ORANGE));
        Assert.True(save.IsFirstLoopComplete);

        // The last encrypted value, once removed, stays removed.
        save.Remove("COINS");
        RestartGame();
        save = SaveManager.Instance;
        save.AddEncryptedKey("COINS");
        Assert.Equal(0, save.Load("COINS", 0));

        save.ResetGame();
        RestartGame();
        save = SaveManager.Instance;
        Assert.Equal(-1, save.GetLastPlayedLevel(eCharacterId.LEMON).Index);
        Assert.False(save.GetSubMapIntroSeen(eCharacterId.CHERRY));
        Assert.Null(save.GetLastPlayedTruck(eCharacterId.ORANGE));
        Assert.False(save.IsFirstLoopComplete);
    }

    [Fact]
    public void SaveManager_FirstLaunch_WritesItsSaveFileIntoANewFolder()
    {
        SaveManager.m_Loaded = false;
        AlraRa.Clear();
        SaveManager.Instance.AddEncryptedKey("GEMS");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SaveManager", "appSaveFile.bsesf")));
        List<string> events = new List<TelemetryEvent>(AlraRa.Events).ConvertAll(e => e.ToString());
        Assert.Contains(events, e => e.Contains("MODULE_UPDATE_SUCCESS"));
        Assert.DoesNotContain(events, e => e.Contains("EXCEPTION") || e.Contains("FAILURE"));
    }

    [Fact]
    public void EncryptedPlayerPrefs_StoresUnderHashedName_AndReadsBack()
    {
        EncryptedPlayerPrefs.SetValue("PURCHASES", "pack_1,pack_2");
        PlayerPrefs.Save();
        Assert.False(PlayerPrefs.HasKey("PURCHASES"));
        Assert.Equal("pack_1,pack_2", EncryptedPlayerPrefs.GetValue("PURCHASES"));
        Assert.Null(EncryptedPlayerPrefs.GetValue("OTHER"));
        EncryptedPlayerPrefs.RemoveKey("PURCHASES");
        Assert.Null(EncryptedPlayerPrefs.GetValue("PURCHASES"));
    }

    // A state that is done after a number of frames and names the state that follows.
    public class StepState : State
    {
        public int m_Frames;
        public List<string> m_Log;
        int m_Count;
        public override void OnBegin() { base.OnBegin(); m_Count = 0; m_Log.Add("begin " + StateId); }
        public override void UpdateState() { if (++m_Count >= m_Frames) IsDone = true; }
        public override void OnEnd() { base.OnEnd(); m_Log.Add("end " + StateId); }
    }

    [Fact]
    public void Context_RunsStatesInOrder_FromFirstToTheNextIdEachNames()
    {
        List<string> log = new List<string>();
        Context context = Host<Context>();
        foreach (var (id, next) in new[] { ("INTRO", "PLAY"), ("PLAY", "OUTRO"), ("OUTRO", (string)null) })
        {
            StepState state = new GameObject(id).AddComponent<StepState>();
            state.transform.SetParent(context.transform);
            state.StateId = id; state.NextStateID = next; state.m_Frames = 2; state.m_Log = log;
        }
        Frames(1);
        context.SetCurrentState("INTRO");
        Assert.Equal("INTRO", context.CurrentState.StateId);
        Frames(2);
        Assert.Equal("PLAY", context.CurrentState.StateId);
        Frames(4);
        Assert.Null(context.CurrentState);
        Assert.Equal(new[] { "begin INTRO", "end INTRO", "begin PLAY", "end PLAY", "begin OUTRO", "end OUTRO" }, log);
        Assert.Same(context, context.GetComponentInChildren<StepState>().CurrentContext);
    }

    public class PausableOwner : IPausable
    {
        public int Paused, Resumed;
        public void OnPause() { Paused++; }
        public void OnResume() { Resumed++; }
    }

    [Fact]
    public void PauseManager_FreezesAndRestartsTweensTimersAndPausables()
    {
        GameObject mover = new GameObject("mover");
        iTween.MoveTo(mover, iTween.Hash("position", new Vector3(10f, 0f, 0f), "time", 1f, "easetype", iTween.EaseType.linear));
        Timer timer = new Timer(1f) { IsHandlingPauseManager = true };
        timer.Start();
        PausableOwner owner = new PausableOwner();
        PausableComponent pausable = new PausableComponent(owner);
        Frames(3);
        float x = mover.transform.position.x;
        float spent = timer.TimeSpent;
        Assert.True(x > 0f);

        PauseManager.Instance.Pause();
        for (int i = 0; i < 10; i++) { Frames(1); timer.Update(); }
        Assert.Equal(x, mover.transform.position.x);
        Assert.Equal(spent, timer.TimeSpent);
        Assert.Equal(1, owner.Paused);

        PauseManager.Instance.Resume();
        for (int i = 0; i < 40; i++) { Frames(1); timer.Update(); }
        Assert.Equal(10f, mover.transform.position.x, 3);
        Assert.True(timer.IsDone);
        Assert.Equal(1, owner.Resumed);

        pausable.Unregister();
        PauseManager.Instance.Pause();
        Assert.Equal(1, owner.Paused);
        PauseManager.Instance.Resume();
    }

    // Counts the particle loops as they start (a probe, not game code).
    public class PlayCounter : MonoBehaviour
    {
        public ParticleSystem m_Particles;
        public int m_Plays;
        bool m_WasPlaying;
        void LateUpdate() { if (m_Particles.isPlaying && !m_WasPlaying) m_Plays++; m_WasPlaying = m_Particles.isPlaying; }
    }

    // Each motion component: hosted as a scene holds it, started the way its callers start it; returns what it moves.
    public static IEnumerable<object[]> MotionComponents()
    {
        foreach (string name in new[] { "Bounce", "Swing", "Hover", "Flicker", "PulseAlpha", "ShakeAnimation", "BouncyRotation", "RotateItem", "ColorAnimation", "DelayParticleLoop" })
            yield return new object[] { name };
    }

    static System.Func<string> HostMotion(string name)
    {
        GameObject go = new GameObject(name);
        Transform t = go.transform;
        switch (name)
        {
            case "Bounce":
                go.SetActive(false);
                Bounce bounce = go.AddComponent<Bounce>();
                Set(bounce, "m_Loop", true);
                go.SetActive(true);
                return () => t.localPosition.ToString("F4");
            case "Swing":
                go.SetActive(false);
                Swing swing = go.AddComponent<Swing>();
                Set(swing, "m_SwingAngleRange", new Vector2(-30f, 30f));
                Set(swing, "m_Speed", 3f);
                go.SetActive(true);
                swing.IsEnabled = true;
                return () => t.eulerAngles.ToString("F4");
            case "Hover":
                go.AddComponent<Hover>().IsHovering = true;
                return () => t.localPosition.ToString("F4");
            case "Flicker":
                go.SetActive(false);
                Flicker flicker = go.AddComponent<Flicker>();
                List<Flicker.FlickerGroup> groups = new List<Flicker.FlickerGroup>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject sprite = new GameObject("sprite" + i);
                    sprite.transform.SetParent(t);
                    groups.Add(new Flicker.FlickerGroup { FlickerSprites = new List<AlriLix> { sprite.AddComponent<AlriLix>() } });
                }
                Set(flicker, "m_FlickerGroups", groups);
                Set(flicker, "m_FlickerTime", 0.05f);
                go.SetActive(true);
                flicker.IsEnabled = true;
                return () => groups[0].FlickerSprites[0].gameObject.activeSelf + "/" + Get<float>(flicker, "m_Timer");
            case "PulseAlpha":
                MeshRenderer renderer = go.AddComponent<MeshRenderer>();
                renderer.material = new Material(Shader.Find("Standard"));
                PulseAlpha pulse = go.AddComponent<PulseAlpha>();
                Set(pulse, "m_PlayOnAwake", true);
                pulse.Initialize();
                return () => renderer.material.color.a.ToString("F4");
            case "ShakeAnimation":
                go.AddComponent<ShakeAnimation>().StartAnimating();
                return () => t.localPosition.ToString("F4");
            case "BouncyRotation":
                BouncyRotation rotation = go.AddComponent<BouncyRotation>();
                rotation.Initialize();
                return () => t.localEulerAngles.ToString("F4");
            case "RotateItem":
                Set(go.AddComponent<RotateItem>(), "m_RotationSpeed", 90f);
                return () => t.eulerAngles.ToString("F4");
            case "ColorAnimation":
                MeshRenderer colored = go.AddComponent<MeshRenderer>();
                colored.material = new Material(Shader.Find("Standard"));
                ColorAnimation color = go.AddComponent<ColorAnimation>();
                color.m_Renderer = colored;
                color.m_Color = Color.red;
                return () => colored.material.color.ToString();
            case "DelayParticleLoop":
                go.SetActive(false);
                ParticleSystem particles = go.AddComponent<ParticleSystem>();
                ParticleSystem.MainModule main = particles.main;
                main.loop = false; main.playOnAwake = false; main.duration = 0.1f; main.startLifetime = 0.1f;
                DelayParticleLoop loop = go.AddComponent<DelayParticleLoop>();
                Set(loop, "m_ParticleSystem", particles);
                Set(loop, "m_InitialTimeInbetween", 0.1f);
                Set(loop, "m_TimeInbetween", 0.1f);
                go.SetActive(true);
                PlayCounter counter = go.AddComponent<PlayCounter>();
                counter.m_Particles = particles;
                return () => counter.m_Plays.ToString();
        }
        throw new System.ArgumentException(name);
    }

    [Theory]
    [MemberData(nameof(MotionComponents))]
    public void MotionComponent_MovesOverFrames_AndHoldsStillWhilePaused(string name)
    {
        System.Func<string> state = HostMotion(name);
        string start = state();
        Frames(7);
        Assert.NotEqual(start, state());
        bool keepsMovingWhilePaused = name == "RotateItem";
        PauseManager.Instance.Pause();
        string held = state();
        Frames(6);
        if (keepsMovingWhilePaused) Assert.NotEqual(held, state());
        else if (name != "ColorAnimation") Assert.Equal(held, state());
        PauseManager.Instance.Resume();
        Frames(7);
        if (name != "ColorAnimation") Assert.NotEqual(held, state());
        else Assert.Equal(Color.red.ToString(), state());
    }

    [Fact]
    public void ScalingAnimationInfo_AndInterpolateValue_EaseOverTime()
    {
        ScalingAnimationInfo info = Host<ScalingAnimationInfo>();
        Set(info, "m_ScaleX", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 2f)));
        Set(info, "m_ScaleY", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f)));
        Assert.Equal(new Vector3(2f, 0.5f, 1f), info.GetScaleForRatio(1f));
        Assert.Equal(1f, info.GetScaleForRatio(0f).x, 3);

        InterpolateValue value = new InterpolateValue();
        value.StartDurationInterpolation(0f, 10f, 1f, InterpolateValue.EaseType.QuadIn);
        List<float> seen = new List<float>();
        for (int i = 0; i < 40 && value.IsInterpolating; i++) { Frames(1); seen.Add(value.GetValue()); }
        Assert.False(value.IsInterpolating);
        Assert.Equal(10f, seen[seen.Count - 1]);
        Assert.True(seen[1] - seen[0] < seen[seen.Count - 2] - seen[seen.Count - 3]);   // quad-in speeds up
        value.StartPlateauDurationInterpolation(0f, 5f, 1f, InterpolateValue.EaseType.QuadPlateau);
        seen.Clear();
        for (int i = 0; i < 40 && value.IsInterpolating; i++) { Frames(1); seen.Add(value.GetValue()); }
        Assert.InRange(seen[seen.Count / 2], 4.5f, 5f);                                  // apex mid-way
        Assert.Equal(0f, seen[seen.Count - 1]);                                         // and back
        Assert.Equal(2.5f, InterpolateValue.GetValue(InterpolateValue.EaseType.Linear, 0.25f, 10f));
    }

    [Fact]
    public void TypeSafeEnum_ConvertsNamesAndListsValues_SingletonIsCreatedOnceAndFoundByName()
    {
        eCharacterId lemon = "LEMON";
        Assert.Same(eCharacterId.LEMON, lemon);
        Assert.Equal("LEMON", lemon.ToString());
        Assert.Equal("CHERRY", (string)eCharacterId.CHERRY);
        Assert.Equal(new[] { "STRAWBERRY", "LEMON", "ORANGE", "BLUEBERRY", "CHERRY", "RASPBERRY" }, eCharacterId.STRAWBERRY.Values.ConvertAll(c => c.ToString()));
        Assert.Throws<System.InvalidCastException>(() => { eCharacterId x = "BANANA"; });
        Assert.True(eCharacterId.TrySafeCast("ORANGE", out eCharacterId orange) && orange == eCharacterId.ORANGE);
        Assert.False(eCharacterId.TrySafeCast("BANANA", out eCharacterId _));
        Dictionary<eCharacterId, int> byCharacter = new Dictionary<eCharacterId, int> { { eCharacterId.LEMON, 1 } };
        Assert.Equal(1, byCharacter["LEMON"]);

        CircleTransitionManager placed = new GameObject("CircleTransitionManager").AddComponent<CircleTransitionManager>();
        Assert.Same(placed, CircleTransitionManager.Instance);
        Assert.Same(CircleTransitionManager.Instance, CircleTransitionManager.Instance);
        Object.DestroyImmediate(placed.gameObject);
        Assert.True(CircleTransitionManager.IsInstanceNull);
        CircleTransitionManager created = CircleTransitionManager.Instance;
        Assert.Equal("CircleTransitionManager", created.name);
        Assert.Same(created, CircleTransitionManager.Instance);
        Assert.Single(Object.FindObjectsOfType<CircleTransitionManager>());
    }
}
