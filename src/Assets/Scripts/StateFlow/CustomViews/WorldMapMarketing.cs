/*
 * Chooses which ad to show on entering the world map, based on the view that was active before. A
 * launch interstitial plays once per run, then a lab interstitial, then the payoff rate-or-ad
 * choice, checked in that order. Either a launch event or a return event is always logged
 * afterwards.
 */
using System.Collections.Generic;
using TelraTia.FlowState;

public class WorldMapMarketing : BaseMarketing
{

    /// <summary>
    /// View keys that count as part of the app's start-up sequence.
    /// </summary>
    private static readonly List<string> INTRO_VIDEO_VIEWS = new List<string> {
        "CHARTBOOST_INTRO_VIDEO",  "INTRO",                   "NATIVE_MOVIE_PLAYER",
        "SPLASH",                  "ADVERTISEMENT_WARNING",   "DIALOG_PROMPT"
    };

    public const string WORLD_MAP_LOCATION         = "WorldMap";

    private const string PAYOFF_ACTION          = "GO_TO_MAIN_MENU_PAYOFF";

    private const string LAUNCH_EVENT_NAME = "SwrveMessage_GameLaunch";
    private const string RETURN_EVENT_NAME = "SwrveMessage_ReturnToMainMenu";

    /// <summary>
    /// Because this flag is static, it is shared by all instances and persists for the process, so
    /// the launch interstitial plays at most once per run.
    /// </summary>
    private static bool m_HasPlayedLaunchInterstitial = false;

    public WorldMapMarketing() : base()
    {
        m_MoreAppsLocation = "MainMenu";
        m_MoreAppsPath = "Prefabs/MoreApps/MainMenu_MoreAppsAnchor";
    }

    public override void ShowMarketing()
    {
        // The launch check is stored before the flag is set, because setting the flag makes later
        // calls return false. The event name below relies on the stored value.
        bool isComingFromLaunch = IsComingFromLaunch();
        if (isComingFromLaunch)
        {
            m_HasPlayedLaunchInterstitial = true;
            ShowInterstitial("Launch");
        }
        else if (IsComingFromLab())
        {
            ShowInterstitial(CREATIVITY_LAB_CHARTBOOST_LOCATION);
        }
        else if(IsComingFromPayoff())
        {
            ShowRateThisAppOrChartboost(WorldMapMarketing.WORLD_MAP_LOCATION);
        }

        string eventName = isComingFromLaunch ? LAUNCH_EVENT_NAME : RETURN_EVENT_NAME;
        BudgeTelemetryWrapper.LogEvent(eventName, null);
    }

    public override void ShowMoreApps()
    {
        base.ShowMoreApps();

        // This opening callback runs after the base call whether the button was shown or hidden.
        MoreAppsManager.Instance.MoreAppsOpeningCallback();
    }

    private bool IsComingFromLaunch()
    {
        if (FlowManager.IsInstanceNull || m_HasPlayedLaunchInterstitial)
        {
            return false;
        }

        return INTRO_VIDEO_VIEWS.Contains(FlowManager.Instance.LastActiveViewKey);
    }

    private bool IsComingFromPayoff()
    {
        if (FlowManager.IsInstanceNull)
        {
            return false;
        }
        // The payoff flag is read only when a flow manager instance exists.
        return MainMenuContext.m_HasPayOff;
    }
}
