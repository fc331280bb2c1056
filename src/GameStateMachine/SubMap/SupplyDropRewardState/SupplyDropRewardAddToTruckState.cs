using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//state used for picking an item from a reward and place it in the truck
public class SupplyDropRewardAddToTruckState : SupplyDropRewardCrossfadeState
{
    [SerializeField]
    protected BezierPath m_AddToTruckPath;
    [SerializeField]
    protected AudioClip m_SFXAudioClip;

    protected bool m_IsCrossfadeDone;
    protected bool m_IsTruckItemAddingDone;

    protected float m_ScalingRatio;

    [SerializeField]
    protected float m_ScaleItemsTime = 1;

    [SerializeField]
    [Range(0,1)]
    protected float m_PercentageToDoTruckPayoff = .9f; //% of items done moving when sparks will occur in truck

    private static readonly Vector3 INITIAL_ITEM_SCALE = new Vector3(0.5f, 0.5f, 1);
    private static readonly Vector3 TARGET_ITEM_SCALE = Vector3.zero;

    protected Vector3 m_InitialHiddenPosDiff = Vector3.zero;

    protected Timer m_TruckTimer = new Timer(0f);

    public override void OnBegin()
    {
        // Flags are reset on every entry so a reused state does not finish at once.
        m_IsCrossfadeDone = false;
        m_IsTruckItemAddingDone = false;
        m_ScalingRatio = 0;
        base.OnBegin();
        DisplaySubMapUI();

        Popup.PlayOutro(); //hide lock icon from the chest

        if(BackgroundPanel != null)
        {
            // The hidden offset is inverted so the panel hides the other way. CleanUpAssets
            // restores it.
            m_InitialHiddenPosDiff = BackgroundPanel.m_HiddenPositionDiff;
            BackgroundPanel.m_HiddenPositionDiff = -m_InitialHiddenPosDiff;
            BackgroundPanel.Hide(true, true);
        }

        //generate bezier path
        const float BEZIER_CONTROLPOINT_DIST = 500;

        List<Vector3> points = new List<Vector3>();

        points.Add(m_SupplyDropRewardContext.RewardRevealAnchor.position);

        // The truck's world position goes through screen space into the GUI camera's world, so the
        // path ends where the truck appears on screen.
        Vector3 end = CameraManager.Instance.MainCamera.WorldToScreenPoint(m_SupplyDropRewardContext.SubMapManager.Truck.transform.position);
        end = CameraManager.Instance.GUICamera.ScreenToWorldPoint(end);
        points.Add(end);

        GenericFunctions.GenerateFourPointBezier(m_AddToTruckPath, points, BEZIER_CONTROLPOINT_DIST, Space.World);
        m_AddToTruckPath.PreCalculatePoints();

        //move the reward animation along the bezier path
        Hashtable hash = new Hashtable();
        hash.Add("path", m_AddToTruckPath.PathWorldPoints.ToArray());
        hash.Add("time", m_ScaleItemsTime);
        hash.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(m_SupplyDropRewardContext.RewardRevealAnchor.gameObject, hash);

        if (m_SFXAudioClip != null)
        {
            AudioManager.Instance.PlaySFX(m_SFXAudioClip);
        }

        //start a timer to let the truck sparks play just before the reward arrives
        m_TruckTimer.m_OnDone = OnTruckTimerDone;
        // With the defaults, the payoff fires at 1 * 0.9 = 0.9 s, just before the item reaches the
        // truck.
        m_TruckTimer.Start(m_ScaleItemsTime * m_PercentageToDoTruckPayoff);

        SetupZoomOut();
    }

    public override void OnEnd()
    {
        base.OnEnd();
        CleanUpAssets();

        if (m_SupplyDropRewardContext.SubMapManager != null)
        {
            m_SupplyDropRewardContext.SubMapManager.HandleTouches = true;
        }

        SubMapManager.m_StopTimer = false;
        // Puts back the scale that UpdateState shrank to zero, ready for the next reward.
        m_SupplyDropRewardContext.RewardRevealAnchor.localScale = INITIAL_ITEM_SCALE;
        m_SupplyDropRewardContext.SubMapManager.StartVOTimer();
    }

    public override void UpdateState()
    {
        base.UpdateState(); //asset + animation crossfade

        // While paused, the timer, scaling and transforms freeze, but base.UpdateState above still
        // advances the crossfade ratio.
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

        //update timer for the truck to blink
        m_TruckTimer.Update();

        CrossfadeAssetAndAnimation(1 - m_CrossfadeRatio);
        
        //scaling
        m_ScalingRatio += Time.deltaTime / m_ScaleItemsTime;
        if(m_ScalingRatio >= 1)
        {
            m_IsTruckItemAddingDone = true;
        }
        m_SupplyDropRewardContext.RewardRevealAnchor.localScale = Vector3.Lerp(INITIAL_ITEM_SCALE, TARGET_ITEM_SCALE, m_ScalingRatio);

        //big check, only when the crossfade is done and the truck item add is done, the state is done
        if(m_IsCrossfadeDone && m_IsTruckItemAddingDone)
        {
            m_IsDone = true;
        }
    }

    public override string GetNextStateId()
    {
        return eSupplyDropRewardStateId.ONNODE_STATE;
    }

    protected virtual void DisplaySubMapUI()
    {
        m_SupplyDropRewardContext.FadeHomeButton(false);
    }

    protected override void OnCrossfadeDone()
    {
        m_IsCrossfadeDone = true;

        //invoke payoff delegate when reward is opened
        if(m_SupplyDropRewardContext.OnRewardOpened != null)
        {
            m_SupplyDropRewardContext.OnRewardOpened();
            m_SupplyDropRewardContext.OnRewardOpened = null;
        }
    }

    //clean up supply drops assets
    protected virtual void  CleanUpAssets()
    {
        if (BackgroundPanel != null)
        {
            BackgroundPanel.m_HiddenPositionDiff = m_InitialHiddenPosDiff;
        }
        m_SupplyDropRewardContext.DestroyLoadedAssets();
        m_SubmapRewardContainer.gameObject.SetActive(true);
    }

    protected virtual void OnTruckTimerDone()
    {
        m_SupplyDropRewardContext.SubMapManager.Truck.PlayItemInTruckPayoff();
    }
}
