// The start (AppLauncher as the first scene holds it) and the settings' reset.
using TelraTia.Settings.Configurations;
using UnityEngine;
using Xunit;

public class StartTests : World
{
    static void Start()
    {
        Host<AppLauncher>();
        Frames(10);
    }

    [Fact]
    public void Start_InitialisesTheServices_ReachesTheFirstView_AndKeepsWhatWasSaved()
    {
        Start();
        Assert.Equal("SPLASH", FlowManager.Instance.CurrentViewNode.Key);
        Assert.NotNull(CameraManager.Instance.MainCamera);
        Assert.False(CircleTransitionManager.IsInstanceNull);
        Assert.NotNull(LevelManager.Instance.GetCharacterSubMapData(eCharacterId.STRAWBERRY));
        Assert.NotNull(SettingsConfiguration.ResetHandler);

        AchievementManager.Instance.CompleteLevel(eCharacterId.LEMON, 0, 2);
        SaveManager.Instance.SetSubMapIntroSeen(eCharacterId.LEMON, true);
        SaveManager.Instance.Save("DisplayedStarCount", 2);
        Restart();

        Start();
        Assert.Equal(2, AchievementManager.Instance.GetNumberOfStars(eCharacterId.LEMON));
        Assert.True(SaveManager.Instance.GetSubMapIntroSeen(eCharacterId.LEMON));
        Assert.Equal(2, SaveManager.Instance.Load("DisplayedStarCount", 0));
    }

    [Fact]
    public void SoundSettings_TurnedOffThenOn_AreAppliedAtTheNextStart()
    {
        Start();
        UserPreferences.MusicEnabled = false;
        UserPreferences.SoundEffectsEnabled = false;
        UserPreferences.VoiceoversEnabled = false;
        Restart();

        Start();
        Assert.True(AudioManager.Instance.IsMusicMuted && AudioManager.Instance.IsSFXMuted && AudioManager.Instance.NarratorAudioSource.mute);
        Assert.False(SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.IsEnabled);

        UserPreferences.MusicEnabled = true;
        UserPreferences.VoiceoversEnabled = true;
        Restart();

        Start();
        Assert.False(AudioManager.Instance.IsMusicMuted || AudioManager.Instance.IsSFXMuted);
        Assert.True(SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.IsEnabled);
    }

    [Fact]
    public void ResetFromTheSettings_ClearsProgress_AndGoesToTheIntro()
    {
        Start();
        AchievementManager.Instance.CompleteLevel(eCharacterId.STRAWBERRY, 0, 3);
        SaveManager.Instance.SetSubMapIntroSeen(eCharacterId.STRAWBERRY, true);
        SaveManager.Instance.Save("CoreFtuxIsCompleted", true);
        SaveManager.Instance.Save("LabFtuxSeen", true);
        SaveManager.Instance.Save("DisplayedStarCount", 3);

        SettingsConfiguration.ResetHandler.Reset();
        Frames(5);
        Assert.Equal(0, AchievementManager.Instance.GetNumberOfStars());
        Assert.False(SaveManager.Instance.GetSubMapIntroSeen(eCharacterId.STRAWBERRY));
        Assert.False(SaveManager.Instance.Load("CoreFtuxIsCompleted", false));
        Assert.False(SaveManager.Instance.ContainsKey("LabFtuxSeen"));
        Assert.Equal(0, SaveManager.Instance.Load("DisplayedStarCount", 0));
        Assert.Equal("DIALOG_PROMPT", FlowManager.Instance.CurrentViewNode.Key);

        FlowManager.Instance.TriggerAction("YES");
        Frames(60);
        Assert.Equal("INTRO", FlowManager.Instance.CurrentViewNode.Key);
    }
}
