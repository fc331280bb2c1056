/*
 * Adds a slide to the hatch's fade. After the renderer finishes fading open, Update moves each
 * anchor from its closed offset to its open offset. Close reverses the slide, and the fade-out
 * through base.Close starts only once the slide reaches 0. m_CurrentOpenRatio carries the progress
 * between these calls, and m_IsSlidingOpen carries the direction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Custom Subclass of Fading Hatch Controller that implements a sliding animation on top of regular fade.
/// </summary>
public class SlidingHatchController : ApplianceHatchController
{
    [Header("Sliding Values")]
    [SerializeField]
    protected List<SlidingAnchor> m_SlidingAnchors = new List<SlidingAnchor>();

    [SerializeField]
    protected float m_SlideSpeed = 1;

    /// <summary>
    /// -1 means no slide is running; Update only advances values at 0 or above.
    /// </summary>
    private float m_CurrentOpenRatio = -1;
    private bool m_IsSlidingOpen;

    public override void Initialize()
    {
        base.Initialize();

        foreach (SlidingAnchor anchor in m_SlidingAnchors)
        {
            anchor.Initialize();
        }
    }

    public override void Close()
    {
        // Closing mid-slide reverses the direction from the current ratio; an idle open hatch
        // restarts from 1. An idle hatch that is not sliding open goes straight to the base
        // fade-out.
        if (m_IsSlidingOpen)
        {
            m_IsSlidingOpen = false;

            if (m_CurrentOpenRatio < 0)
            {
                m_CurrentOpenRatio = 1;
            }
        }
        else if (m_CurrentOpenRatio < 0)
        {
            base.Close();
        }
    }
    protected void Update()
    {
        if (m_CurrentOpenRatio >= 0)
        {
            // With m_SlideSpeed 2, a full slide takes 0.5 seconds; the sign follows the current
            // direction.
            m_CurrentOpenRatio += Time.deltaTime * m_SlideSpeed * ((m_IsSlidingOpen) ? 1f : -1f);

            float clampedRatio = Mathf.Clamp01(m_CurrentOpenRatio);

            for (int i = 0; i < m_SlidingAnchors.Count; i++)
            {
                m_SlidingAnchors[i].Update(clampedRatio);
            }

            // Anchors already received the clamped end value, so ending here leaves them exactly
            // open or closed before the ratio returns to idle.
            if (m_CurrentOpenRatio >= 1 || m_CurrentOpenRatio <= 0)
            {
                m_CurrentOpenRatio = -1;
                OnSlidingDone();
            }
        }
    }

    /// <summary>
    /// Transition to opening the hatch once the renderer has faded in.
    /// </summary>
    protected override void OnRendererTransitionDone(bool isOpen)
    {
        if (isOpen)
        {
            if (!m_IsSlidingOpen)
            {
                m_IsSlidingOpen = true;

                if (m_CurrentOpenRatio < 0)
                {
                    m_CurrentOpenRatio = 0f;
                }
            }
        }
        else
        {
            base.OnRendererTransitionDone(isOpen);
        }
    }

    protected void OnSlidingDone()
    {
        // Only a finished closing slide hands over to the base fade-out; a finished opening slide
        // stays open.
        if (!m_IsSlidingOpen)
        {
            base.Close();
        }
    }

    [System.Serializable]
    public class SlidingAnchor
    {
        [SerializeField]
        private Transform m_Anchor;

        [SerializeField]
        private Vector3 m_OpenOffset = Vector3.zero;

        [SerializeField]
        private Vector3 m_ClosedOffset = Vector3.zero;

        private Vector3 m_InitialPosition = Vector3.zero;
        private Vector3 m_CurrentOffset = Vector3.zero;

        public void Initialize()
        {
            if (m_Anchor != null)
            {
                m_InitialPosition = m_Anchor.transform.localPosition;
            }
        }

        public void Update(float openRatio)
        {
            if (m_Anchor != null)
            {
                // LerpUnclamped with a clamped ratio stays between the two offsets, added to the
                // position captured in Initialize.
                m_CurrentOffset = Vector3.LerpUnclamped(m_ClosedOffset, m_OpenOffset, openRatio);
                m_Anchor.localPosition = m_InitialPosition + m_CurrentOffset;
            }
        }
    }
}
