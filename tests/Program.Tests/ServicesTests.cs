// Services: audio, voiceovers, settings and configurations, level data, achievements, through the game's own classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelraTia.BelnoTra.Configurations;
using TelraTia.Settings.ButtonEffects;
using TelraTia.Settings.Configurations;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;
using Xunit;

public class ServicesTests : World
{
    // ---- helpers ----

    // The launch order of AppLauncher.InitSettings/InitConfigurations; answers the settings asset the game holds
    // (AudioManager.Initialize loads it, and its Awake hands its preference keys to UserPreferences).
    static SettingsConfiguration LaunchSettings()
    {
        SaveManager.Instance.Load();
        AudioManager.Instance.Initialize();
        LocalizationManager.Instance.UseCustomLocale = true;
        LocalizationManager.Instance.InitWithSavedLanguage();
        ConfigurationManager.Instance.Initialize();
        return Resources.Load<SettingsConfiguration>("DynamicConfigs/Settings");
    }

    // An app restart (World.Restart) and the launch again.
    static void Relaunch()
    {
        Restart();
        LaunchSettings();
        AchievementManager.m_UseEncryptionSaving = false;
        AchievementManager.Instance.Initialize();
    }

    static AudioSource[] Sources() { return AudioManager.Instance.GetComponents<AudioSource>(); }

    static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

    // ---- 1. audio ----

    [Fact]
    public void Audio_SfxMusicAndLoopsPlay_MutedBySettings_PausedByPauseManager()
    {
        LaunchSettings();
        AudioManager audio = AudioManager.Instance;

        audio.PlayCharacterMusic(eCharacterId.STRAWBERRY);
        audio.PlaySFX("UI_Button_Tap");
        audio.PlayLoopingSFX("Machine", "Machine_Start", "Machine_Loop", "Machine_End");
        Frames(1);
        Assert.True(audio.IsPlayingMusic);
        AudioSource sfx = Sources().Single(s => s.clip != null && s.clip.name == "UI_Button_Tap");
        AudioSource loop = Sources().Single(s => s.clip != null && s.clip.name == "Machine_Start");
        Assert.True(sfx.isPlaying && loop.isPlaying);

        // The start clip gives way to the loop clip, which keeps playing.
        Seconds(1.5f);
        Assert.Equal("Machine_Loop", loop.clip.name);
        Assert.True(loop.isPlaying && loop.loop);

        // Pause (as the pause view does): sound effects and loops hold, and come back on resume.
        audio.PlaySFX("Whoosh");
        Frames(1);
        AudioSource whoosh = Sources().Single(s => s.clip != null && s.clip.name == "Whoosh");
        PauseManager.Instance.Pause();
        Seconds(1f);
        Assert.False(whoosh.isPlaying || loop.isPlaying);
        PauseManager.Instance.Resume();
        Frames(1);
        Assert.True(whoosh.isPlaying && loop.isPlaying);

        // Turning music off in the settings mutes music and, sharing its key by default, the sound effects.
        UserPreferences.MusicEnabled = false;
        Assert.True(audio.IsMusicMuted && audio.IsSFXMuted);
        Assert.True(loop.mute && whoosh.mute);
        audio.PlaySFX("Pop");
        Frames(1);
        Assert.True(Sources().Single(s => s.clip != null && s.clip.name == "Pop").mute);

        // Stopping the loop plays its end clip once, then frees the source.
        audio.StopLoopingSFX("Machine");
        Assert.Equal("Machine_End", loop.clip.name);
        Seconds(1f);
        Assert.False(audio.IsLoopingSFXPlaying("Machine"));
        Assert.Null(loop.clip);
    }

    // ---- 2. voiceovers ----

    [Fact]
    public void Voiceovers_HandlerPlays_DelayQueueDisableInterruptAndStopDecide()
    {
        AudioSource narrator = AudioManager.Instance.NarratorAudioSource;
        AudioClip serveClip = Clip("serve", 1f), coneClip = Clip("cone", 3f), softClip = Clip("soft", 3f);
        PlaceVO("FTUX_READY_TO_SERVE", serveClip, delay: 0.5f, disable: 10f, priority: VoiceoverResource.ePriority.VERY_HIGH);
        PlaceVO("FTUX_ICECREAM_02_ADD_CONE", coneClip, queueable: true);
        PlaceVO("FTUX_SOFT_ICECREAM_02", softClip, priority: VoiceoverResource.ePriority.HIGH);
        Host<InGameVoiceOverEventHandler>();
        List<string> ended = new List<string>();
        Action<VoiceoverResource> onEnd = r => ended.Add(r.name);

        // Played after its delay, on the narrator.
        GameEvents.Fire(GameEvent.OnInGameGiveToCustomerFTUX, this, onEnd);
        Seconds(0.3f);
        Assert.False(narrator.isPlaying);
        Seconds(0.4f);
        Assert.True(narrator.isPlaying && narrator.clip == serveClip);

        // A queueable voiceover waits for the current one, then plays; the first one's end callback fires.
        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.REGULAR, onEnd);
        Frames(3);
        Assert.Equal(serveClip, narrator.clip);
        Assert.Empty(ended);
        Seconds(1f);
        Assert.Equal(new[] { "FTUX_READY_TO_SERVE" }, ended);
        Assert.True(narrator.isPlaying && narrator.clip == coneClip);

        // Played again within its disable period: ignored in spite of its priority (its callback still fires), the current one goes on.
        GameEvents.Fire(GameEvent.OnInGameGiveToCustomerFTUX, this, onEnd);
        Seconds(0.7f);
        Assert.Equal(new[] { "FTUX_READY_TO_SERVE", "FTUX_READY_TO_SERVE" }, ended);
        Assert.True(narrator.isPlaying && narrator.clip == coneClip);

        // A higher priority voiceover interrupts the current one.
        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.SOFT, onEnd);
        Frames(3);
        Assert.Equal("FTUX_ICECREAM_02_ADD_CONE", ended.Last());
        Assert.True(narrator.isPlaying && narrator.clip == softClip);

        // Stop ends the current one and drops the queued ones.
        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.REGULAR, onEnd);
        Frames(3);
        VoiceoverManager.Instance.Stop();
        Assert.Equal("FTUX_SOFT_ICECREAM_02", ended.Last());
        Seconds(4f);
        Assert.False(narrator.isPlaying || VoiceoverManager.Instance.IsPlaying);
        Assert.Equal(4, ended.Count);
    }

    [Fact]
    public void Voiceovers_AnInterrupterPlaysAlone_TheQueuedOneFollowsIt()
    {
        AudioSource narrator = AudioManager.Instance.NarratorAudioSource;
        AudioClip coneClip = Clip("cone", 2f), bananaClip = Clip("banana", 1f), softClip = Clip("soft", 2f);
        PlaceVO("FTUX_ICECREAM_02_ADD_CONE", coneClip);
        PlaceVO("FTUX_BANANA_SPLIT_02", bananaClip, queueable: true);
        PlaceVO("FTUX_SOFT_ICECREAM_02", softClip, priority: VoiceoverResource.ePriority.HIGH);
        Host<InGameVoiceOverEventHandler>();
        Action<VoiceoverResource> onEnd = r => { };

        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.REGULAR, onEnd);
        Frames(3);
        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.BANANA_SPLIT, onEnd);
        Frames(3);
        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.SOFT, onEnd);
        Assert.Equal(new[] { softClip, bananaClip }, Heard(narrator, 4f));
    }

    [Fact]
    public void Voiceovers_LowerPriorityIgnored_DisabledVoiceoversCannotPlay()
    {
        AudioSource narrator = AudioManager.Instance.NarratorAudioSource;
        AudioClip softClip = Clip("soft", 3f);
        PlaceVO("FTUX_SOFT_ICECREAM_02", softClip, priority: VoiceoverResource.ePriority.HIGH);
        PlaceVO("FTUX_ICECREAM_02_ADD_CONE", Clip("cone", 1f), priority: VoiceoverResource.ePriority.LOW);
        Host<InGameVoiceOverEventHandler>();
        List<string> ended = new List<string>();

        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.SOFT, (Action<VoiceoverResource>)(r => ended.Add(r.name)));
        Frames(3);
        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.REGULAR, (Action<VoiceoverResource>)(r => ended.Add(r.name)));
        Frames(3);
        Assert.Equal(new[] { "FTUX_ICECREAM_02_ADD_CONE" }, ended);
        Assert.Equal(softClip, narrator.clip);

        // Voiceovers turned off in the settings: nothing plays, callbacks still come.
        VoiceoverManager.Instance.Stop();
        ended.Clear();
        LaunchSettings();
        UserPreferences.VoiceoversEnabled = false;
        Assert.False(AudioManager.Instance.IsVOEnabled);
        GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, eTreatType.SOFT, (Action<VoiceoverResource>)(r => ended.Add(r.name)));
        Frames(3);
        Assert.False(narrator.isPlaying);
        Assert.Equal(new[] { "FTUX_SOFT_ICECREAM_02" }, ended);
    }

    // A collection asset as the game's data holds it under VoiceoverCollections/, made of single voiceover assets.
    static T PlaceCollection<T>(string key, params AudioClip[] clips) where T : VoiceoverResourceCollection
    {
        T collection = ScriptableObject.CreateInstance<T>();
        collection.name = key;
        List<VoiceoverResource> voiceovers = new List<VoiceoverResource>();
        foreach (AudioClip clip in clips)
        {
            Voiceover vo = ScriptableObject.CreateInstance<Voiceover>();
            vo.name = clip.name;
            Set(vo, "m_AudioClip", clip);
            voiceovers.Add(vo);
        }
        Set(collection, "m_Voiceovers", voiceovers);
        Resources.Place(string.Format(VoiceoverEventHandler.PATH_VOICEOVER_COLLECTION, key), collection);
        return collection;
    }

    // The clips the narrator plays, in order, over the given time.
    static List<AudioClip> Heard(AudioSource narrator, float seconds)
    {
        List<AudioClip> heard = new List<AudioClip>();
        for (float t = 0f; t < seconds; t += 1f / 30f)
        {
            Frames(1);
            if (narrator.isPlaying && (heard.Count == 0 || heard[heard.Count - 1] != narrator.clip)) heard.Add(narrator.clip);
        }
        return heard;
    }

    [Fact]
    public void Voiceovers_SequencePlaysInOrder_RandomPlaysOneClip_CollectionDisabledAsAWhole()
    {
        AudioSource narrator = AudioManager.Instance.NarratorAudioSource;
        AudioClip[] steps = { Clip("serve_1", 1f), Clip("serve_2", 1f), Clip("serve_3", 1f) };
        AudioClip[] cheers = { Clip("great_1", 1f), Clip("great_2", 1f), Clip("great_3", 1f) };
        PlaceCollection<VoiceoverSequence>("FTUX_READY_TO_SERVE", steps);
        PlaceCollection<RandomVoiceover>("PAYOFF_GREAT_JOB", cheers).DisableDuration = 5f;
        Host<InGameVoiceOverEventHandler>();
        Host<InGamePayOffVoiceOverEventHandler>();
        List<string> ended = new List<string>();
        Action<VoiceoverResource> onEnd = r => ended.Add(narrator.clip.name);

        // A sequence: its clips one after the other on the narrator. The manager calls the end callback with the
        // sequence as each clip ends, the last one after the last clip, then starts the sequence over.
        GameEvents.Fire(GameEvent.OnInGameGiveToCustomerFTUX, this, onEnd);
        Assert.Equal(steps, Heard(narrator, 4f));
        Assert.Equal(new[] { "serve_1", "serve_2", "serve_3" }, ended);
        Assert.False(VoiceoverManager.Instance.IsPlaying);

        // Played again it starts from its first clip; Stop ends it there (one end callback) and nothing follows.
        GameEvents.Fire(GameEvent.OnInGameGiveToCustomerFTUX, this, onEnd);
        Assert.Equal(new[] { steps[0] }, Heard(narrator, 0.5f));
        VoiceoverManager.Instance.Stop();
        Assert.Empty(Heard(narrator, 3f));
        Assert.Equal(4, ended.Count);

        // A random voiceover plays one of its clips; played again within the collection's disable period it is
        // ignored as a whole, after the period it plays again.
        GameEvents.Fire(GameEvent.OnInGamePayOff, this, 2);
        List<AudioClip> heard = Heard(narrator, 0.5f);
        Assert.Single(heard);
        Assert.Contains(heard[0], cheers);
        Seconds(1f);
        GameEvents.Fire(GameEvent.OnInGamePayOff, this, 2);
        Assert.Empty(Heard(narrator, 2f));
        Seconds(3f);
        GameEvents.Fire(GameEvent.OnInGamePayOff, this, 2);
        heard = Heard(narrator, 0.5f);
        Assert.Single(heard);
        Assert.Contains(heard[0], cheers);
    }

    // ---- 3. settings ----

    [Fact]
    public void Settings_ConfigurationsLoadDefaultsThenJsonOverrides_LocalizedTextResolves()
    {
        SettingsConfiguration defaults = LaunchSettings();
        Assert.Equal("EN-US", defaults.DefaultLanguage);
        Assert.Equal("GO_TO_AGE_GATE", defaults.AgeGateFlowAction);
        Assert.Equal("OK", LocalizationManager.Instance.GetLocalizedString("CONFIRM_BUTTON_MSG"));

        MethodInfo launchBelnoTra = typeof(BelnoTraConfiguration).Assembly.GetType("TelraTia.BelnoTra.Initialization.BUIInitializer")
            .GetMethod("OnApplicationLaunch", BindingFlags.Static | BindingFlags.NonPublic);
        launchBelnoTra.Invoke(null, null);
        AgeGateButtonEffect plain = HostEffect("PRIVACY_POLICY", defaults);
        Assert.True(plain.UseAgeGate);
        Assert.Equal("GO_TO_AGE_GATE", plain.AgeGateFlowAction);

        // The data server's saved copies override the defaults.
        ServerDocument("Settings", "{\"Settings\":{\"Language\":{\"Default\":\"FR-CA\"},\"MoreBudge\":{\"BudgeUrl\":\"https://budge.example\"}," +
            "\"Legal\":{\"PrivacyPolicyUrl\":{\"EN-US\":\"https://en.example/privacy\",\"FR-CA\":\"https://fr.example/privacy\"}}}}");
        ServerDocument("BelnoTra", "{\"BelnoTra\":{\"ButtonEffects\":{\"PRIVACY_POLICY\":{\"FlowAction\":\"GO_TO_PRIVACY\",\"UseAgeGate\":false}}}}");
        SettingsConfiguration settings = ScriptableObject.CreateInstance<SettingsConfiguration>();
        Assert.Equal("FR-CA", settings.DefaultLanguage);
        Assert.Equal("https://budge.example", settings.GetUrl(SettingsConfiguration.eUrlType.BUDGE));
        Assert.Equal("https://en.example/privacy", settings.GetUrl(SettingsConfiguration.eUrlType.PRIVACY_POLICY));

        launchBelnoTra.Invoke(null, null);
        AgeGateButtonEffect configured = HostEffect("PRIVACY_POLICY", settings);
        Assert.False(configured.UseAgeGate);
        Assert.Equal("GO_TO_PRIVACY", configured.AgeGateFlowAction);
    }

    [Fact]
    public void Settings_AgeGatedButton_OpensTheAgeGateWhenTapped()
    {
        OnLoad("Settings", root =>
        {
            GameObject privacy = Child(root, "PrivacyPolicy");
            privacy.AddComponent<BoxCollider2D>();
            privacy.AddComponent<TelraTia.BelnoTra.BUIButton>();
            Set(privacy.AddComponent<AgeGateButtonEffect>(), "m_ConfigID", "PRIVACY_POLICY");
        });
        Launch();
        LaunchAt("SETTINGS");

        Tap(GameObject.Find("PrivacyPolicy").transform);
        Frames(5);
        Assert.Equal("AGE_GATE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
    }

    static AgeGateButtonEffect HostEffect(string configId, SettingsConfiguration settings)
    {
        GameObject go = new GameObject(configId);
        go.SetActive(false);
        AgeGateButtonEffect effect = go.AddComponent<AgeGateButtonEffect>();
        effect.Configuration = settings;
        Set(effect, "m_ConfigID", configId);
        go.SetActive(true);
        return effect;
    }

    // ---- 4. level data ----

    [Fact]
    public void LevelData_EveryCharacterLoads_BadServerEntriesAreReported()
    {
        LevelManager.Instance.Initialize();
        foreach (eCharacterId character in eCharacterId.STRAWBERRY.Values)
        {
            SubMapData map = LevelManager.Instance.GetCharacterSubMapData(character);
            Assert.NotEmpty(map.Levels);
            Assert.All(map.Levels, level => Assert.True(level.CustomerWaves.Length > 0 && level.CustomerWaves.All(w => w.Customers.Length > 0)));
        }
        Assert.Empty(LevelManager.Instance.ValidationInfo.ErrorMessages);
        Assert.Equal("STRAWBERRY_1", LevelManager.Instance.GetCharacterSubMapData(eCharacterId.STRAWBERRY).GetLevelData(0).LevelId);

        // The server's answer arrives a frame later and replaces the character's levels.
        ServerDocument("STRAWBERRY", "{\"STRAWBERRY\":[{\"Level ID\":\"S_1\",\"3 STARS\":\"lots\",\"waves\":[{\"Wave ID\":\"W\",\"Max Customers\":2," +
            "\"Customers\":[{\"Customer\":\"NOBODY\",\"Min Hearts\":1,\"Heart Depletion Time\":20,\"Delay\":0,\"Treat Type\":\"REGULAR\",\"Requests\":[\"VANILLA_ICE_CREAM\"]}]}]}]}");
        Frames(2);
        LevelData level1 = LevelManager.Instance.GetCharacterSubMapData(eCharacterId.STRAWBERRY).GetLevelData(0);
        Assert.Equal("S_1", level1.LevelId);
        IList<string> errors = LevelManager.Instance.ValidationInfo.ErrorMessages;
        Assert.Contains(errors, e => e.Contains("3 STARS") && e.Contains("STRAWBERRY"));
        Assert.Contains(errors, e => e.Contains("NOBODY"));
    }

    // ---- 5. achievements ----

    [Fact]
    public void Achievements_LevelStarsAndRewardsAreKept_SurviveReload_ResetClears()
    {
        LaunchSettings();
        AchievementManager.m_UseEncryptionSaving = false;
        AchievementManager.Instance.Initialize();
        eCharacterId s = eCharacterId.STRAWBERRY;

        AchievementManager.Instance.CompleteLevel(s, 0, 2);
        Assert.True(AchievementManager.Instance.IsLevelComplete(s, 0));
        Assert.Equal(2, AchievementManager.Instance.GetNumberOfStars(s, 0));
        Assert.Equal(0, AchievementManager.Instance.GetPreviousNumberOfStars(s, 0));

        // Level 1 triggers the first crate, level 3 a chest and a monument (Configurations: STRAWBERRY_CRATES/CHESTS/MONUMENTS).
        AchievementManager.Instance.CompleteLevel(s, 2, 3);
        List<RewardInfo> level1 = AchievementManager.Instance.GetRewardInfoForCharacterLevel(s, 0);
        List<RewardInfo> level3 = AchievementManager.Instance.GetRewardInfoForCharacterLevel(s, 2);
        Assert.Single(level1.OfType<CrateRewardInfo>());
        Assert.Single(level3.OfType<ChestRewardInfo>());
        Assert.Single(level3.OfType<MonumentRewardInfo>());
        // The sub map hands them out (crate and chest opened, monument revealed) and the menu saves.
        foreach (RewardInfo reward in level1.Concat(level3))
        {
            reward.Achievement.IsCompleted = true;
        }
        AchievementManager.Instance.OnRewardInfoUpdated();

        Relaunch();
        Assert.Equal(5, AchievementManager.Instance.GetNumberOfStars(s));
        Assert.Equal(0, AchievementManager.Instance.GetPreviousNumberOfStars(s, 0));
        Assert.Equal(1, AchievementManager.Instance.GetNumCratesRewarded());
        Assert.Equal(1, AchievementManager.Instance.GetNumChestsRewarded());
        Assert.Equal(1, AchievementManager.Instance.GetNumberOfMonumentsUnlocked());

        // A worse replay keeps the best; the old count is kept for the reveal.
        AchievementManager.Instance.CompleteLevel(s, 0, 1);
        Assert.Equal(2, AchievementManager.Instance.GetNumberOfStars(s, 0));
        Assert.Equal(2, AchievementManager.Instance.GetPreviousNumberOfStars(s, 0));
        AchievementManager.Instance.CompleteLevel(s, 1, 0);
        Assert.Equal(1, AchievementManager.Instance.GetNumberOfStars(s, 1));

        AchievementManager.Instance.Reset();
        Assert.Equal(0, AchievementManager.Instance.GetNumberOfStars());
        Assert.False(AchievementManager.Instance.IsLevelComplete(s, 0));
        Assert.Equal(0, AchievementManager.Instance.GetNumCratesRewarded() + AchievementManager.Instance.GetNumChestsRewarded() + AchievementManager.Instance.GetNumberOfMonumentsUnlocked());
        Relaunch();
        Assert.Equal(0, AchievementManager.Instance.GetNumberOfStars());
    }
}
