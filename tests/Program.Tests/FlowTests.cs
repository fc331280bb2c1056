// Views and flow: FlowManager driving the views the scenes hold, popups, message boxes, circle transition, loading screen.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FlowTests : World
{
    /// <summary>Records the lifecycle calls its view passes on, as a scene's view component would get them.</summary>
    class Probe : ViewComponent
    {
        public readonly List<string> Calls = new List<string>();
        public Dictionary<string, object> Loaded;
        public override void OnViewLoaded(Dictionary<string, object> parameters) { Calls.Add("Loaded"); Loaded = parameters; }
        public override void OpenView(Dictionary<string, object> parameters) { Calls.Add("Open"); }
        public override void OnViewOpened() { Calls.Add("Opened"); }
        public override void OnFocusLost() { Calls.Add("FocusLost"); }
        public override void OnFocusGain() { Calls.Add("FocusGain"); }
        public override void OnViewClosed() { Calls.Add("Closed"); }
    }

    static FlowManager Flow { get { return FlowManager.Instance; } }

    [Fact]
    public void Launch_then_an_action_opens_its_view_with_the_params_and_keeps_the_last_keys()
    {
        View splash = null, subMap = null;
        Probe probe = null;
        OnLoad("Splash", go => splash = go.AddComponent<View>());
        OnLoad("SubMap", go => { probe = go.AddComponent<Probe>(); subMap = go.AddComponent<View>(); });

        Flow.Launch("XML/Flow", "SPLASH", false);
        Frames(5);
        Assert.Same(splash, Flow.CurrentView);
        Assert.Equal(View.eStateId.OPENED, splash.State);

        bool done = false;
        Assert.True(Flow.TriggerAction("GO_TO_SUB_MAP_CHERRY", new Dictionary<string, object> { { "LEVEL", 3 } }, () => done = true, LoadSceneMode.Additive));
        Frames(5);

        Assert.True(done);
        Assert.Same(subMap, Flow.CurrentView);
        Assert.Equal("SUB_MAP", Flow.CurrentViewNode.Key);
        Assert.Equal(View.eStateId.OPENED, subMap.State);
        Assert.Equal(new[] { "Loaded", "Open", "Opened" }, probe.Calls);
        Assert.Equal("CHERRY", probe.Loaded["CHARACTER_KEY"]);
        Assert.Equal(3, probe.Loaded["LEVEL"]);
        Assert.Equal("SPLASH", probe.Loaded["FROM"]);
        Assert.Equal("SPLASH", Flow.LastActiveViewKey);
        Assert.Equal("GO_TO_SUB_MAP_CHERRY", Flow.LastUsedActionKey);
        Assert.True(splash == null, "the splash view's scene is unloaded with it");
        Assert.False(SceneManager.GetSceneByName("Splash").IsValid());
    }

    [Fact]
    public void A_popup_takes_the_focus_and_CLOSE_gives_it_back_while_unknown_and_busy_actions_are_refused()
    {
        Probe menuProbe = null;
        View menu = null;
        PopupView pause = null;
        OnLoad("MainMenu", go => { menuProbe = go.AddComponent<Probe>(); menu = go.AddComponent<View>(); });
        OnLoad("PausePopup", go => pause = go.AddComponent<PopupView>());

        Flow.Launch("XML/Flow", "MAIN_MENU", false);
        Frames(5);

        Assert.True(Flow.TriggerAction("GO_TO_PAUSE"));
        Assert.False(Flow.TriggerAction("CLOSE"), "refused while the popup opens");
        Frames(5);

        Assert.Same(pause, Flow.CurrentView);
        Assert.Equal(View.eStateId.OPENED, pause.State);
        Assert.Equal(View.eStateId.FOCUS_LOST, menu.State);
        Assert.True(SceneManager.GetSceneByName("MainMenu").IsValid(), "the view below stays loaded");

        Assert.False(Flow.TriggerAction("GO_TO_NOWHERE"));
        Assert.Same(pause, Flow.CurrentView);

        Assert.True(Flow.TriggerAction("CLOSE"));
        Frames(5);

        Assert.True(pause == null, "the popup's scene is unloaded");
        Assert.Same(menu, Flow.CurrentView);
        Assert.Equal(View.eStateId.OPENED, menu.State);
        Assert.Equal(new[] { "Loaded", "Open", "Opened", "FocusLost", "FocusGain" }, menuProbe.Calls);
        Assert.Equal("PAUSE_POPUP", Flow.LastActiveViewKey);
        Assert.Equal("CLOSE", Flow.LastUsedActionKey);
    }

    [Fact]
    public void A_message_box_shows_the_localized_message_through_the_flow_and_its_buttons_run_the_callbacks()
    {
        View menu = null;
        DialogView dialog = null;
        TextMesh single = null, yesText = null;
        ActionUIButton yes = null;
        OnLoad("MainMenu", go => menu = go.AddComponent<View>());
        OnLoad("DialogPrompt", go =>
        {
            single = Child<TextMesh>(go, "SingleMessage");
            yesText = Child<TextMesh>(go, "YesText");
            yes = Child<ActionUIButton>(go, "YesButton");
            yes.m_ActionKey = "YES";
            dialog = go.AddComponent<DialogView>();
            Set(dialog, "m_SingleMessage", single);
            Set(dialog, "m_YesButton", yesText);
        });
        Flow.Launch("XML/Flow", "MAIN_MENU", false);
        Frames(5);

        // As AppLauncher's reset calls it
        int confirmed = 0, closed = 0;
        GenericFunctions.ShowMessageBox(string.Empty, "RESET_ALL_COMPLETE", true, () => confirmed++, () => closed++);
        Frames(5);

        Assert.Same(dialog, Flow.CurrentView);
        Assert.Equal("DIALOG_PROMPT", Flow.CurrentViewNode.Key);
        Assert.Equal("All game progress has been reset.", single.text);
        Assert.Equal("OK", yesText.text);
        Assert.Equal(View.eStateId.FOCUS_LOST, menu.State);

        Click();
        Assert.Equal(1, confirmed);
        Assert.Equal(0, closed);

        Assert.True(Flow.TriggerAction("CLOSE"));
        Frames(5);
        Assert.Equal(1, closed);
        Assert.Same(menu, Flow.CurrentView);
        Assert.Equal(View.eStateId.OPENED, menu.State);

        // Without a confirm callback the button closes the box itself
        GenericFunctions.ShowMessageBox("RESET_ALL_COMPLETE", true);
        Frames(5);
        Assert.Same(dialog, Flow.CurrentView);
        Click();
        Frames(5);
        Assert.Same(menu, Flow.CurrentView);
        Assert.Equal(View.eStateId.OPENED, menu.State);
    }

    [Fact]
    public void The_settings_view_hides_the_screen_before_it_closes_and_shows_it_again_when_opened()
    {
        // As AppLauncher's InitCameras and InitIceCreamIsland set them up
        CameraManager.Init();
        CircleTransitionManager circle = UnityEngine.Object.Instantiate(Resources.Load<CircleTransitionManager>("Prefabs/Common/CircleTransition"));
        GameObject overlay = Get<GameObject>(circle, "m_Overlay");
        View menu = null;
        SettingsMenuView settings = null;
        OnLoad("MainMenu", go => menu = go.AddComponent<View>());
        OnLoad("Settings", go => settings = go.AddComponent<SettingsMenuView>());
        Flow.Launch("XML/Flow", "MAIN_MENU", false);
        Frames(5);
        Assert.True(Flow.TriggerAction("GO_TO_SETTINGS"));
        Frames(5);
        Assert.Same(settings, Flow.CurrentView);

        // Leaving: the screen is hidden first, the view closes (and the flow goes on) once the circle has closed
        Assert.True(Flow.TriggerAction("GO_TO_MAIN_MENU"));
        Frames(3);
        Assert.True(circle.InTransition);
        Assert.True(overlay.activeSelf);
        Assert.False(TouchManager.Instance.IsHandlingTouches);
        Assert.Same(settings, Flow.CurrentView);
        Assert.True(Flow.IsBusy, "the flow waits for the view to close");
        Seconds(1.5f);
        Assert.Equal(CircleTransitionManager.eTransitionState.FADED_IN, circle.State);
        Assert.True(settings == null);
        Assert.Same(menu, Flow.CurrentView);
        Assert.Equal(View.eStateId.OPENED, menu.State);

        // Opening: the settings view shows the screen again
        Assert.True(Flow.TriggerAction("GO_TO_SETTINGS"));
        Frames(5);
        Assert.Equal(CircleTransitionManager.eTransitionState.FADING_OUT, circle.State);
        bool shown = false;
        Seconds(1.5f);
        circle.ShowScreen(() => shown = true);
        Assert.True(shown, "showing a shown screen calls back at once");
        Assert.Equal(CircleTransitionManager.eTransitionState.FADED_OUT, circle.State);
        Assert.False(overlay.activeSelf);
        Assert.True(TouchManager.Instance.IsHandlingTouches);
    }

    [Fact]
    public void The_loading_screen_runs_start_cycle_and_end_around_a_view_change()
    {
        GameObject screenObject = new GameObject("LoadingScreen");
        screenObject.SetActive(false);
        Animation animation = screenObject.AddComponent<Animation>();
        foreach (string clip in new[] { "Start", "Cycle", "End" }) animation.AddClip(new AnimationClip { name = clip }, clip);
        AnimatedLoadingScreen screen = screenObject.AddComponent<AnimatedLoadingScreen>();
        screenObject.SetActive(true);

        bool shownWhileLoaded = false;
        Probe probe = null;
        OnLoad("MainMenu", go => go.AddComponent<View>());
        OnLoad("InGame", go => { probe = go.AddComponent<Probe>(); go.AddComponent<View>(); shownWhileLoaded = screen.IsShown; });
        Flow.Launch("XML/Flow", "MAIN_MENU", false);
        Frames(5);
        Assert.False(screen.IsShown);

        Assert.True(Flow.TriggerAction("GO_TO_IN_GAME"));
        List<string> played = new List<string>();
        for (int i = 0; i < 120 && Flow.IsBusy; i++)
        {
            string current = Get<string>(screen, "m_CurrentAnimation");
            if (current != string.Empty && (played.Count == 0 || played[played.Count - 1] != current)) played.Add(current);
            Frames(1);
        }

        Assert.False(Flow.IsBusy);
        Assert.Equal(new[] { "Start", "Cycle", "End" }, played);
        Assert.True(shownWhileLoaded, "the view's scene loads behind the shown screen");
        Assert.False(screen.IsShown);
        Assert.Equal(new[] { "Loaded", "Open", "Opened" }, probe.Calls);
    }

    /// <summary>A tap anywhere (buttons without colliders cover the screen), through the TouchManager.</summary>
    static void Click()
    {
        Input.SetMouse(new Vector3(10f, 10f, 0f), true);
        Frames(1);
        Input.SetMouse(new Vector3(10f, 10f, 0f), false);
        Frames(1);
    }
}
