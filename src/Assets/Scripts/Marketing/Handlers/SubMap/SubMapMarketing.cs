using UnityEngine;

public class SubMapMarketing : BaseMarketing {
    private const string HOME_VIEW_KEY = "PAUSE_POPUP";
    private const string PAYOFF_VIEW_KEY = "PAYOFF_POPUP";

    public SubMapMarketing()
    {
        m_MoreAppsLocation = "SubMap";
        m_MoreAppsPath = "Prefabs/MoreApps/SubMap_MoreAppsAnchor";
    }

    public override void ShowMarketing() 
    {
        if (IsComingFromHomeButton())
        {
            ShowInterstitial("HomeButton");
        }
        else if (IsComingFromLab())
        {
            ShowInterstitial(CREATIVITY_LAB_CHARTBOOST_LOCATION);
        }
        else if (IsComingFromPayoff() && SaveManager.Instance.Load("UserHasSeenStore", false))
        {
            ShowRateThisAppOrChartboost("SubMap");
        }
    }

#if !UNITY_EDITOR

    public override void ShowMoreApps()
    {
        base.ShowMoreApps();
        MoreAppsManager.Instance.MoreAppsOpeningCallback();
    }
#endif

    private bool IsComingFromHomeButton()
    {
        return !FlowManager.IsInstanceNull && FlowManager.Instance.LastActiveViewKey == HOME_VIEW_KEY;
    }

    private bool IsComingFromPayoff()
    {
        return !FlowManager.IsInstanceNull && FlowManager.Instance.LastActiveViewKey == PAYOFF_VIEW_KEY;
    }
}
