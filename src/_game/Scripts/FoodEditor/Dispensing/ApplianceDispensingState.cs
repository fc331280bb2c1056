/*
 * Runs a timed dispensing phase of an appliance state machine. The duration is read once in Start
 * from configuration, under a key made from the appliance's treat type and whether it is upgraded,
 * with 5 s or 2 s as defaults. OnBegin starts the sound, overlays and dispensing light, resets the
 * timer and notifies the appliance context. UpdateState then reports clamped progress each frame
 * and sets m_IsDone when time runs out. OnEnd undoes the visuals, plays the ready sound and
 * notifies the context, and GetNextStateId returns the serialized next state.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class ApplianceDispensingState
	: ApplianceState
{
    #region Constants
    /// <summary>
    /// The treat type's ToString fills {0}, so a type named X reads the key
    /// StarterApplianceDispensingTime_X.
    /// </summary>
    private const string CONFIG_KEY_STARTER_FORMAT = "StarterApplianceDispensingTime_{0}";
    private const string CONFIG_KEY_UPGRADE_FORMAT = "UpgradedApplianceDispensingTime_{0}";

    private const float DEFAULT_DISPENSE_TIME_STARTER = 5f;
    private const float DEFAULT_DISPENSE_TIME_UPGRADE = 2f;
    #endregion

    #region Properties
    [SerializeField]
    [TypeSafeEnum( typeof( eApplianceStateId ) )]
	protected string m_NextApplianceStateId = eApplianceStateId.ADDINGREDIENTS_STATE;

    [SerializeField]
    [Header( "Dispensing Values" )]
    private List<GameObject> m_OverlayLayers;

    [SerializeField]
    [Header( "Button Lights" )]
    protected GameObject m_DispensingLightAsset;

    [SerializeField]
    protected GameObject m_FinishedLightAsset;

    [SerializeField]
    [Header( "SFX" )]
    protected AudioClip m_DispensingSFX;
    #endregion

    protected float m_DispensingTime;
	protected float m_TargetTime;
	protected float m_CurrentTime;

    private string m_StartSFX;

    protected override void Start()
    {
        base.Start();

        m_OverlayLayers.ForEach( x => x.SetActive( false ) );
        // Read only here, so a later change to IsUpgraded takes effect only when a subclass calls
        // SetDispenseTime again.
        SetDispenseTime();
    }

    public override void OnBegin()
    {
        base.OnBegin();

        PlayStartSFX();

        // The target is copied at the start, so the duration is fixed for this run of the state.
        m_TargetTime = m_DispensingTime;

        StartAnimation();
        SetCorrectLight( true );

        m_CurrentTime = 0f;
        m_ApplianceContext.OnDispensingStarted();

        // The reminder timer is restarted only when HintManager is not respecting requests.
        if( !SingletonComponent<HintManager>.Instance.IsRespectingRequests )
        {
            SingletonComponent<HintManager>.Instance.RestartReminderTimer();
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        PlayEndSFX();

        StopAnimation();
        SetCorrectLight( false );

        m_ApplianceContext.OnDispensingDone();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        m_CurrentTime += Time.deltaTime;

        // Progress is elapsed time over the target: with a 5 s target, after 2 s the ratio is 0.4.
        // Subclasses can change how the ratio is reported by overriding.
        OnDispensingRatioUpdated( Mathf.Clamp01( m_CurrentTime / m_TargetTime ) );

        if( m_CurrentTime >= m_TargetTime )
        {
            m_IsDone = true;
        }
    }

	/// <summary>
	/// Returns the same serialized id every time, whatever happened while dispensing.
	/// </summary>
	public override string GetNextStateId()
	{
        return m_NextApplianceStateId;
	}

    protected virtual void StartAnimation()
    {
        m_OverlayLayers.ForEach( x => x.SetActive( true ) );
    }

    protected virtual void StopAnimation()
    {
        m_OverlayLayers.ForEach( x => x.SetActive( false ) );
    }

    protected virtual void OnDispensingRatioUpdated( float clampedRatio )
    {
        m_ApplianceContext.OnDispensingUpdated( clampedRatio );
    }

    #region Sound
    private void PlayStartSFX()
    {
        AudioManager.Instance.PlaySFX( m_DispensingSFX );
    }

    private void PlayEndSFX()
    {
        AudioManager.Instance.PlaySFX( "SSCICI_IG_ItemReady" );
    }
    #endregion

    #region Dispensing Time
    protected void SetDispenseTime()
    {
        if( m_ApplianceContext.IsUpgraded )
        {
            SetDispenseTime( string.Format( CONFIG_KEY_UPGRADE_FORMAT, m_ApplianceContext.TreatType.ToString() ), DEFAULT_DISPENSE_TIME_UPGRADE );
        }
        else
        {
            SetDispenseTime( string.Format( CONFIG_KEY_STARTER_FORMAT, m_ApplianceContext.TreatType.ToString() ), DEFAULT_DISPENSE_TIME_STARTER );
        }
    }

    private void SetDispenseTime( string configKey, float defaultValue )
    {
        m_DispensingTime = ConfigurationManager.Instance.GetFloatValue( configKey, defaultValue );
    }
    #endregion

    /// <summary>
    /// Exactly one of the two lights is on: the dispensing light while running, the finished light
    /// otherwise. A light that is not assigned is skipped.
    /// </summary>
    private void SetCorrectLight( bool dispensing )
    {
        if( m_DispensingLightAsset != null )
        {
            m_DispensingLightAsset.SetActive( dispensing );
        }

        if( m_FinishedLightAsset != null )
        {
            m_FinishedLightAsset.SetActive( !dispensing );
        }
    }
}
