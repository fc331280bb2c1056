using System;
using UnityEngine;

/// <summary>
/// Moves the target's local x and y towards random points within m_Amplitude of its rest position.
/// Each leg takes 1/m_Speed seconds, and stopping eases it back to rest.
/// </summary>
public class ShakeAnimation : MonoBehaviour
{
    public enum eAnimationState
    {
        IDLING,
        SHAKING,
        RETURNING
    }

    [Header("Shake Values")]
    [SerializeField] protected float m_Speed = 1.0f;
    [SerializeField] protected float m_Amplitude = 1.0f;

    protected float m_DirectionRatio = 0.0f;
    protected eAnimationState m_CurrentState = eAnimationState.IDLING;
    protected Transform m_ShakeTarget = null;
    protected Vector3 m_InitialPosition = Vector3.zero;
    protected Vector3 m_CurrentPosition = Vector3.zero;
    protected Vector3 m_TargetPosition = Vector3.zero;

    protected Action m_OnDone = null;

    protected void Update()
    {
        // While paused the ratio does not advance, so the shake freezes mid-leg and resumes from
        // there.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }
        switch (m_CurrentState)
        {
            case eAnimationState.SHAKING:
                OnWiggle();
                break;
            case eAnimationState.RETURNING:
                OnReturning();
                break;
        }
    }

    /// <summary>
    /// Start wiggling the target transform.
    /// </summary>
    [ContextMenu("Animate")]
    public void StartAnimating()
    {
        StartAnimating(transform);
    }

    /// <summary>
    /// Start wiggling the given target transform.
    /// </summary>
    /// <param name="shakeTarget"> The transform to wiggle. </param>
    public void StartAnimating(Transform shakeTarget)
    {
        // Only animate if user gave a shake target.
        if (shakeTarget != null)
        {
            // If this is a new shake target, store its initial transform.
            if (m_ShakeTarget != shakeTarget)
            {
                m_ShakeTarget = shakeTarget;
                // The rest position is captured only for a new target, so restarting on the same
                // target mid-shake keeps the original rest point rather than the current offset.
                m_InitialPosition = m_ShakeTarget.localPosition;
            }

            // Start animating.
            m_DirectionRatio = 1.0f;
            // With the ratio at 1 above, the next OnWiggle picks a fresh target at once.
            m_CurrentState = eAnimationState.SHAKING;
        }
    }

    /// <summary>
    /// Stop wiggling the shake target transform.
    /// </summary>
    public void StopAnimating(Action onDone = null)
    {
        if (m_CurrentState == eAnimationState.SHAKING)
        {
            m_OnDone = onDone;

            // The ratio restarts at 0 so the return leg runs from the current offset and takes
            // 1/m_Speed seconds.
            m_DirectionRatio = 0.0f;
            m_CurrentPosition = m_ShakeTarget.localPosition;
            m_CurrentState = eAnimationState.RETURNING;
        }
        else if (onDone != null)
        {
            // When idle or already returning, the callback runs at once and any pending m_OnDone
            // is left as it is.
            onDone();
        }

        
    }

    /// <summary>
    /// Perform the wiggle animation.
    /// </summary>
    protected void OnWiggle()
    {
        // Reset back to zero before you reach a new direction again.
        if (m_DirectionRatio >= 1.0f)
        {
            m_DirectionRatio = 0.0f;

            // Store current position as 'start'.
            m_CurrentPosition = m_ShakeTarget.localPosition;

            // Compute new 'target' position.
            Vector2 randomAmplitudeValue = UnityEngine.Random.insideUnitCircle;
            // insideUnitCircle has length at most 1, so the offset never exceeds m_Amplitude; e.g.
            // (0.6, -0.8) with amplitude 2 gives (1.2, -1.6).
            m_TargetPosition = m_InitialPosition;
            m_TargetPosition.x += randomAmplitudeValue.x * m_Amplitude;
            m_TargetPosition.y += randomAmplitudeValue.y * m_Amplitude;
        }

        // Lerp towards the target position.
        m_DirectionRatio += Time.deltaTime * m_Speed;
        // The ratio can pass 1 by one frame's step, so the unclamped lerp briefly overshoots the
        // target before the next leg starts from there.
        m_ShakeTarget.localPosition = Vector3.LerpUnclamped(m_CurrentPosition, m_TargetPosition, m_DirectionRatio);
    }

    /// <summary>
    /// Return the shake targe transform to it's initial state.
    /// </summary>
    protected void OnReturning()
    {
        // Lerp towards the target position.
        m_DirectionRatio += Time.deltaTime * m_Speed;
        m_ShakeTarget.localPosition = Vector3.LerpUnclamped(m_CurrentPosition, m_InitialPosition, m_DirectionRatio);

        // Stop animating once you've returned.
        if (m_DirectionRatio >= 1.0f)
        {
            // Snap to remove the overshoot left by the unclamped lerp.
            m_ShakeTarget.localPosition = m_InitialPosition;
            m_CurrentState = eAnimationState.IDLING;

            if (m_OnDone != null)
            {
                // The state is already IDLING here, so the callback may start a new shake.
                m_OnDone();
                m_OnDone = null;
            }
        }
    }
}
