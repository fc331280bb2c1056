/*
 * Animates an appliance handle for both a tap and a hint, using one shared ratio. A tap on an
 * enabled, idle handle runs a coroutine that lowers the ratio to 1, holds it, and raises it back
 * to 0, while m_IsAnimating blocks hints and further taps. During a hint, Update swings the ratio
 * between 0 and m_MaxAnimationRatio until m_HintDuration runs out, then eases it back to 0. The
 * ratio reaches the screen only through UpdateHandleAnimation.
 */
using UnityEngine;
using System.Collections;
using TelraTia.Extensions;

public class ApplianceHandle : ApplianceButton
{
    // Main variables.
    protected bool m_IsGoingDown = false;
    protected bool m_IsAnimating = false;
    /// <summary>
    /// 0 is the rest pose and 1 is fully pulled; hint swings turn around once the ratio reaches
    /// m_MaxAnimationRatio.
    /// </summary>
    protected float m_AnimationRatio = 0;

    // Inspector-ready variables.
    [Header("Handle Animation")]
    [SerializeField] protected float m_DownAnimSpeed = 1.0f;
    [SerializeField] protected float m_ReturnAnimSpeed = 3.0f;
    [SerializeField] protected float m_HoldTime = 0.3f;

    [Header("Hint Values")]
    [SerializeField] protected float m_HintDuration = 1.0f;
    [SerializeField] protected float m_HintSpeed = 1.0f;
    [SerializeField] protected float m_MaxAnimationRatio = 0.1f;
    /// <summary>
    /// -1 means no hint is running; any other value is the number of seconds left in the current
    /// hint.
    /// </summary>
    protected float m_CurrentHintTime = -1;

    // Overrides.
    #region MonoBehaviour.
    protected override void Update()
    {
        // The base update runs before the pause check, so it still happens while the game is
        // paused.
        base.Update();

        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        // Hint animation when active.
        if (m_CurrentHintTime >= 0 && !m_IsAnimating)
        {
            // With m_HintSpeed 1 and m_MaxAnimationRatio 0.1, each swing between 0 and the top
            // takes about 0.1 seconds.
            m_AnimationRatio += (Time.deltaTime * m_HintSpeed) * (m_IsGoingDown ? 1.0f : -1.0f);

            // Update handle.
            UpdateHandleAnimation();

            if (m_IsGoingDown && m_AnimationRatio >= m_MaxAnimationRatio)
            {
                m_IsGoingDown = false;
            }
            else if (!m_IsGoingDown && m_AnimationRatio <= 0)
            {
                m_IsGoingDown = true;
            }

            // Count down time and stop animation when it reaches '0'.
            m_CurrentHintTime -= Time.deltaTime;
            if (m_CurrentHintTime <= 0)
            {
                m_CurrentHintTime = -1;
                m_IsGoingDown = false; // Force animation to move towards '0' anim ratio.
            }
        }
        else if (!m_IsGoingDown && !m_IsAnimating)
        {
            // If hint time has finished both visually and temporally, gently move back to '0' ratio.
            m_AnimationRatio -= (Time.deltaTime * m_HintSpeed);
            // Once the ratio is back at 0, m_IsGoingDown is set, so neither branch runs again
            // until the next hint or tap.
            if (m_AnimationRatio <= 0)
            {
                m_AnimationRatio = 0;
                m_IsGoingDown = true;
            }

            // Update handle.
            UpdateHandleAnimation();
        }
    }
    #endregion

    #region ApplianceButton.
    protected override void OnTap(TouchEvent evt)
    {
        // Read before base.OnTap, so the state at the moment of the tap decides whether the handle
        // animates.
        bool isEnabled = m_IsEnabled;

        base.OnTap(evt);

        if (isEnabled && !m_IsAnimating)
        {
            // Animate handle.
            this.StartStoppableCoroutine(AnimateHandle());
        }
    }
    #endregion

    // Functions.
    // Animate handle in several stages.
    protected IEnumerator AnimateHandle()
    {
        m_IsAnimating = true;
        m_IsGoingDown = true;

        // Move down.
        while(m_AnimationRatio < 1.0f)
        {
            UpdateHandleAnimation();

            // UpdateHandleAnimation above received the ratio from before this step; with
            // m_DownAnimSpeed 1 the descent takes about one second.
            m_AnimationRatio += Time.deltaTime * m_DownAnimSpeed;
            if (m_AnimationRatio > 1.0f)
            {
                m_AnimationRatio = 1.0f;
            }

            yield return null;
        }

        // Hold for 'HoldTime'.
        float time = 0;
        while(time <= m_HoldTime)
        {
            yield return null;
            // Time is added after the yield, so the hold lasts at least m_HoldTime.
            time += Time.deltaTime;
        }

        // Move up.
        while (m_AnimationRatio > 0)
        {
            UpdateHandleAnimation();

            // With m_ReturnAnimSpeed 3, the return from 1 takes about a third of a second.
            m_AnimationRatio -= Time.deltaTime * m_ReturnAnimSpeed;
            if (m_AnimationRatio < 0)
            {
                m_AnimationRatio = 0;
            }

			yield return null;
		}
        // Clearing the flag lets Update's hint logic and new taps run again.
        m_IsAnimating = false;
    }

    // Animate handle with the updated 'Time' value.
    protected virtual void UpdateHandleAnimation()
    {}

    // Overrides.
    #region ApplianceButton.
    protected override void StartHint()
    {
        m_CurrentHintTime = m_HintDuration;
        base.StartHint();
    }

    protected override void StopHint()
    {
        base.StopHint();

        // Ending the hint early forces m_IsGoingDown to false, so Update eases the ratio back to 0
        // instead of leaving the handle mid-swing.
        m_CurrentHintTime = -1;
        m_IsGoingDown = false;
    }
    #endregion
}
