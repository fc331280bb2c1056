/*
 * Shared marketing behaviour for views: it shows or hides a more-apps button according to internet
 * reachability, and chooses between a rate-app popup and an interstitial ad. The constructor
 * registers ShowMoreApps with the reachability singleton, and Destroy must be called to unregister
 * it and hide the button. Subclasses fill in the more-apps location and path; if either is empty,
 * the button logic does nothing.
 */
using TelraTia.FlowState;

public class BaseMarketing
{
    public  const string CREATIVITY_LAB_CHARTBOOST_LOCATION = "Lab";
    private const string CREATIVITY_LAB_VIEW_KEY            = "CREATIVITY_LAB";

    private const string LOOP_COMPLETED_EVENT_NAME = "SwrveMessage_LoopCompleted";

    protected string m_MoreAppsLocation;
    protected string m_MoreAppsPath;

    public BaseMarketing()
    {
        BudgeInternetReachability.Instance.RegisterCallback(ShowMoreApps);
    }

    public virtual void ShowMarketing()
    {

    }

    public virtual void ShowMoreApps()
    {
        ShowMoreApps(BudgeInternetReachability.Instance.IsInternetReachable);
    }

    public virtual void HideMoreApps()
    {
        MoreAppsManager.Instance.HideMoreAppsButton();
    }

    public virtual void Destroy()
    {
        if (!BudgeInternetReachability.IsInstanceNull)
        {
            BudgeInternetReachability.Instance.UnRegisterCallback(ShowMoreApps);
        }

        if (!MoreAppsManager.IsInstanceNull)
        {
            MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);
        }
    }

    protected void ShowMoreApps(bool isInternetReachable)
    {
        if (string.IsNullOrEmpty(m_MoreAppsLocation) || string.IsNullOrEmpty(m_MoreAppsPath))
        {
            return;
        }

        if (isInternetReachable)
        {
            MoreAppsManager.Instance.ShowMoreAppsButton(m_MoreAppsLocation, m_MoreAppsPath);
        }
        else
        {
           // When offline, the button is removed at once instead of being left showing.
           MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);
        }
    }

    protected virtual void ShowInterstitial(string location)
    {
        AdvertisementHelper.ShowInterstitial(location, string.Empty);
    }

    protected virtual void ShowRateThisAppOrChartboost(string location)
    {
        // If the app is not rated and the popup triggers, nothing else happens. If the popup does
        // not trigger, an interstitial plays and the loop event is logged. If the app is already
        // rated, only the event is logged.
        if (!SingletonComponent<RateThisAppManager>.Instance.IsAppRated)
        {
            if (!SingletonComponent<RateThisAppManager>.Instance.TriggerPopup())
            {
                ShowInterstitial(location);
                BudgeTelemetryWrapper.LogEvent(LOOP_COMPLETED_EVENT_NAME, null);
            }
        }
        else
        {
            BudgeTelemetryWrapper.LogEvent(LOOP_COMPLETED_EVENT_NAME, null);
        }
    }

    protected bool IsComingFromLab()
    {
        // When no flow manager instance exists, this returns false instead of reading the last
        // view key.
        return !FlowManager.IsInstanceNull && FlowManager.Instance.LastActiveViewKey == CREATIVITY_LAB_VIEW_KEY;
    }
}
