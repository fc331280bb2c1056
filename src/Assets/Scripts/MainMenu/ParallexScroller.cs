/*
 * Scrolls a list of texture scrollers by a per-frame offset computed from cycles per second, and
 * can halt them exactly on a whole vertical cycle. While scrolling, Update advances every scroller
 * and adds the step to m_TotalOffset. Stop turns the fractional part of that total into the
 * vertical distance left to travel. UpdateOffset clamps the last step so it lands on that
 * boundary, and Update then calls OnScrollerStopped, which clears both flags and fires the
 * callback once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TelraTia.Extensions;

public class ParallaxScrollController : MonoBehaviour
{
    [SerializeField]
    [Header("Scrollers")]
    protected List<ParallaxTextureScroller> m_ParallaxScrollers = new List<ParallaxTextureScroller>();

    [SerializeField]
    protected float m_TextureWidth = 1366f;

    [SerializeField]
    protected float m_TextureHeight = 1536f;

    [SerializeField]
    protected float m_VerticalTextureTiling = 1f;

    [SerializeField]
    private float m_HorizontalCyclesPerSecond;

    [SerializeField]
    private float m_VerticalCyclesPerSecond = 1.5f;

    private bool m_IsScrolling = false;
    private bool m_StopOnNextCycle = false;

    private Vector2 m_TotalOffset = Vector2.zero;

    private float m_RemainingOffsetBeforeStop = 0f;

    private Action m_OnScrollerStoppedCallback;

    public float ScrollWidth { get { return m_TextureWidth; } }
    /// <summary>
    /// One vertical tile's height; for example, 1536 with a tiling of 2 gives 768.
    /// </summary>
    public float ScrollHeight { get { return m_TextureHeight / m_VerticalTextureTiling; } }

    public bool StopOnNextCycle { get { return m_StopOnNextCycle; } }

    private void Update()
    {
        if (m_IsScrolling)
        {
            UpdateOffset();
        }
        // The stop check runs even when scrolling is off, so a pending stop whose remaining
        // distance has reached 0 finishes on the next frame.
        if (m_StopOnNextCycle && m_RemainingOffsetBeforeStop <= 0f)
        {
            OnScrollerStopped();
        }
    }

    public void Play()
    {
        m_IsScrolling = true;
    }

    public void Play(float horizontalCyclesPerSecond, float verticalCyclesPerSecond, float initialHorizontalOffset = 0f, float initialVerticalOffset = 0f)
    {
        m_IsScrolling = true;
        m_HorizontalCyclesPerSecond = horizontalCyclesPerSecond;
        m_VerticalCyclesPerSecond = verticalCyclesPerSecond;
        // The initial offsets are added once, on top of the first frame's time-based step.
        UpdateOffset(initialHorizontalOffset, initialVerticalOffset);
    }

    public void Stop(bool stopOnNextVerticalCycle = true, Action onDone = null)
    {
        m_OnScrollerStoppedCallback = onDone;
        m_StopOnNextCycle = stopOnNextVerticalCycle;
        // If the vertical speed is 0, no cycle boundary would ever be reached, so the scroller
        // stops right away and onDone runs synchronously.
        if (m_StopOnNextCycle && m_VerticalCyclesPerSecond != 0)
        {
            // The absolute value makes this work in either direction. For y = 2.3 or -2.3, the
            // fraction is 0.3, so 0.7 is left. A whole value such as 3.0 gives 1.0, which is one
            // more full cycle.
            m_RemainingOffsetBeforeStop = 1f - Mathf.Abs(m_TotalOffset.y) % 1f;
        }
        else
        {
            OnScrollerStopped();
        }
    }

    public void FadeOut(float duration, Action onDone = null)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        // Stop(false) halts scrolling as soon as the fade ends and passes onDone through. Only
        // renderers on active children are collected.
        Action fadeFinishedDelegate = () => { Stop(false, onDone); };
        StartCoroutine(GenericFunctions.FadeRenderer(new List<Renderer>(renderers), 0f, duration, 0f, false, fadeFinishedDelegate));
    }

    public void ResetOffset()
    {
        foreach (ParallaxTextureScroller parallaxScroller in m_ParallaxScrollers)
        {
            parallaxScroller.ResetOffset();
        }
    }

    private void UpdateOffset(float extraHorizontalOffset = 0f, float extraVerticalOffset = 0f)
    {
        // At 1.5 cycles per second and a 1/60 s frame, the vertical step is 0.025 offset units.
        float horizontalOffset = (Time.deltaTime * m_HorizontalCyclesPerSecond) + extraHorizontalOffset;
        float verticalOffset = (Time.deltaTime * m_VerticalCyclesPerSecond) + extraVerticalOffset;
        Vector2 timeDilatedOffset = new Vector2(horizontalOffset, verticalOffset);
        if (m_StopOnNextCycle)
        {
            // Check to see if we should overshoot.
            if (m_RemainingOffsetBeforeStop - Mathf.Abs(timeDilatedOffset.y) < 0f)
            {
                // The step is cut to the remaining distance but keeps its sign. For example, with
                // 0.01 left and a step of 0.025, the step becomes 0.01 and the remaining distance
                // becomes 0. The horizontal step is never clamped.
                timeDilatedOffset.y = timeDilatedOffset.y > 0 ? m_RemainingOffsetBeforeStop : -m_RemainingOffsetBeforeStop;
            }
            m_RemainingOffsetBeforeStop = Mathf.Max(0f, m_RemainingOffsetBeforeStop - Mathf.Abs(timeDilatedOffset.y));
        }
        foreach (ParallaxTextureScroller parallaxScroller in m_ParallaxScrollers)
        {
            parallaxScroller.UpdateOffset(timeDilatedOffset);
        }

        m_TotalOffset += timeDilatedOffset;
    }

    private void OnScrollerStopped()
    {
        m_IsScrolling = false;
        m_StopOnNextCycle = false;
        if (m_OnScrollerStoppedCallback != null)
        {
            m_OnScrollerStoppedCallback();
            // The callback is cleared after it is invoked, so a later stop without a new callback
            // fires nothing.
            m_OnScrollerStoppedCallback = null;
        }
    }
}
