/*
 * Enlarges the meter while its fill bar is moving, then shrinks it back with a small bounce. Start
 * finds the RequestProgressionMeter among the children and subscribes to its marker and target
 * events. From then on, Update steps a state machine each unpaused frame: INITIAL, then SCALE_UP
 * to m_MaxScaleRatio, then REVEALING while the bar catches up and queued markers finish, then
 * SCALE_BACK below normal size, then SCALE_BOUNCE back to 1. A looping fill sound plays only
 * during the REVEALING phase.
 */
using UnityEngine;

public class ProgressionMeterScaling : MonoBehaviour
{
    #region Statics
    public enum eScaleState
    {
        INITIAL,
        SCALE_UP,
        REVEALING,
        SCALE_BOUNCE,
        SCALE_BACK
    }

    private const float INITIAL_SCALE_RATIO = 1.0f;
    private const string METER_FILL_SFX_TAG = "Meter_Fill_Sfx";
    #endregion

    #region Fields
    [SerializeField]
    [Header("Scale Values - UP")]
    private float m_MaxScaleRatio = 2.0f;
    [SerializeField]
    private float m_ScaleUpSpeed = 1.0f;

    [SerializeField]
    [Header("Scale Values - BACK")]
    private float m_MinScaleRatio = 0.8f;
    [SerializeField]
    private float m_ScaleBackSpeed = 1.0f;

    [Header("Scale Values - BOUNCE")]
    [SerializeField]
    private float m_BounceSpeed = 1.0f;

    private RequestProgressionMeter m_ProgressionMeter;
    private eScaleState m_CurrentState;
    /// <summary>
    /// Multiplier on the scale captured in Start. 1 means the object's original size.
    /// </summary>
    private float m_CurrentScaleRatio = INITIAL_SCALE_RATIO;

    /// <summary>
    /// Markers the meter reported as revealing. The REVEALING state waits until each one reaches
    /// REVEALED.
    /// </summary>
    private System.Collections.Generic.List<ProgressionMarker> m_MarkersToReveal = new System.Collections.Generic.List<ProgressionMarker>();
    private Vector3 m_InitialScale = Vector3.one;
    private Vector3 m_CurrentScale = Vector3.one;
    #endregion

    #region Properties
    private float CurrentClipping
    {
        get { return m_ProgressionMeter.CurrentClippingRatio; }
    }
    private float TargetClipping
    {
        get { return m_ProgressionMeter.TargetClippingRatio; }
    }
    #endregion

    #region Methods
    private void Start()
    {
        m_CurrentScaleRatio = INITIAL_SCALE_RATIO;
        m_InitialScale = transform.localScale;
        m_CurrentScale = m_InitialScale;

        m_ProgressionMeter = GetComponentInChildren<RequestProgressionMeter>();
        if (m_ProgressionMeter == null)
        {
            Debug.LogError("Script REQUIRES a RequestProgressionMeter!");
            return;
        }

        // The meter exposes these as get/set properties, so += reads the current delegate,
        // combines it and writes it back.
        m_ProgressionMeter.OnMarkerRevealing += OnMarkerRevealing;
        m_ProgressionMeter.OnClippingTargetUpdated += OnTargetUpdated;
    }
    private void Update()
    {
        // Without a meter, Start has already logged an error, and the object stays at its initial
        // scale.
        if (m_ProgressionMeter == null || PauseManager.Instance.IsPaused)
        {
            return;
        }

        UpdateCurrentState();
    }
    private void OnDestroy()
    {
        if (m_ProgressionMeter != null)
        {
            m_ProgressionMeter.OnMarkerRevealing -= OnMarkerRevealing;
            m_ProgressionMeter.OnClippingTargetUpdated -= OnTargetUpdated;
        }

        if(!AudioManager.IsInstanceNull)
        {
            // Stops the fill loop in case the object is destroyed mid-fill.
            AudioManager.Instance.StopLoopingSFX(METER_FILL_SFX_TAG);
        }
    }
    private void OnMarkerRevealing(ProgressionMarker marker)
    {
        if (marker != null)
        {
            m_MarkersToReveal.Add(marker);
        }
    }

    private void OnTargetUpdated()
    {
        // A new target during SCALE_BACK or SCALE_BOUNCE restarts SCALE_UP from the current ratio.
        // During REVEALING it changes nothing, because that state already compares against the
        // latest target.
        if (m_CurrentState != eScaleState.REVEALING && CurrentClipping < TargetClipping)
        {
            m_CurrentState = eScaleState.SCALE_UP;
        }
    }

    protected void UpdateCurrentState()
    {
        switch (m_CurrentState)
        {
            case eScaleState.INITIAL:
                if (CurrentClipping < TargetClipping)
                {
                    m_CurrentState = eScaleState.SCALE_UP;
                }
                break;
            case eScaleState.SCALE_UP:
                UpdateScale(m_MaxScaleRatio, m_ScaleUpSpeed);
                // UpdateScale snaps to the exact target, so this test passes on the frame the
                // target is reached. With the default ratio 2 and speed 1, growing from 1 takes
                // about one second.
                if (Mathf.Approximately(m_CurrentScaleRatio, m_MaxScaleRatio))
                {
                    AudioManager.Instance.PlayLoopingSFX(METER_FILL_SFX_TAG, "SSCICI_IG_MeterFill_LOOP", 1.0f);
                    m_CurrentState = eScaleState.REVEALING;
                }
                break;
            case eScaleState.REVEALING:
				// Drops markers whose reveal has ended, so the count below reaches 0 only once
				// every queued reveal is done.
				m_MarkersToReveal.RemoveAll(x => x.CurrentState == ProgressionMarker.eState.REVEALED);
                if (Mathf.Approximately(CurrentClipping, TargetClipping) && m_MarkersToReveal.Count == 0)
                {
                    AudioManager.Instance.StopLoopingSFX(METER_FILL_SFX_TAG);
                    m_CurrentState = eScaleState.SCALE_BACK;
                }
                break;
            case eScaleState.SCALE_BACK:
                // The speed must be negative here so that UpdateScale counts down and clamps from
                // above. With the defaults, going from 2 to 0.8 takes about 1.2 s.
                UpdateScale(m_MinScaleRatio, -m_ScaleBackSpeed);
                if (Mathf.Approximately(m_CurrentScaleRatio, m_MinScaleRatio))
                {
                    m_CurrentState = eScaleState.SCALE_BOUNCE;
                }
                break;
            case eScaleState.SCALE_BOUNCE:
                // Grows from m_MinScaleRatio back to 1. With the defaults this takes 0.8 to 1.0 at
                // 1 per second, about 0.2 s.
                UpdateScale(INITIAL_SCALE_RATIO, m_BounceSpeed);
                if (Mathf.Approximately(m_CurrentScaleRatio, INITIAL_SCALE_RATIO))
                {
                    m_CurrentState = eScaleState.INITIAL;
                }
                break;
        }
    }

    /// <summary>
    /// Moves the ratio toward the target by speed times frame time. The sign of the speed decides
    /// which side is clamped, so the caller must pass a negative speed when the target is below the
    /// current ratio.
    /// </summary>
    private void UpdateScale(float targetScaleRatio, float scalingSpeed)
    {
        if (!Mathf.Approximately(m_CurrentScaleRatio, targetScaleRatio))
        {
            m_CurrentScaleRatio += Time.deltaTime * scalingSpeed;

            if (scalingSpeed >= 0)
            {
                if (m_CurrentScaleRatio > targetScaleRatio)
                {
                    m_CurrentScaleRatio = targetScaleRatio;
                }
            }
            else
            {
                if (m_CurrentScaleRatio < targetScaleRatio)
                {
                    m_CurrentScaleRatio = targetScaleRatio;
                }
            }
        }

        // Rebuilt from the initial scale every call, so the ratio never compounds. Only x and y
        // are scaled, and z keeps its initial value.
        m_CurrentScale = m_InitialScale;
        m_CurrentScale.x *= m_CurrentScaleRatio;
        m_CurrentScale.y *= m_CurrentScaleRatio;
        
        transform.localScale = m_CurrentScale;
    }
    #endregion
}
