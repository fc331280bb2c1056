using UnityEngine;
using System;

/// <summary>
/// Minigame element that reminds you what food item you need to pack.
/// Scales up and down to attract attention. Scales back down to disappear.
/// </summary>
public class ReminderBubble : MonoBehaviour
{
    //. Constants (static readonly)
    private static readonly Vector3 OFFSCREEN_POSITION = new Vector3(0f, 2000f, 0f);
    private static readonly Vector3 BUBBLE_REMINDER_OFFSET = new Vector3(0f, 0f, -10f);
    private static readonly Vector3 MIN_SCALE = new Vector3(0.001f, 0.001f, 1f);
    private static readonly Vector3 MAX_SCALE = Vector3.one;

    //. Properties
    /// <summary>
    /// Target drop zone for the reminded item.
    /// </summary>
    public FoodItemSlot TargetSlot
    {
        get { return m_TargetSlot; }
    }

    //. Inner Variables
    protected enum eTimerState { STOPPED, SCALING_UP, IDLE, SCALING_DOWN }

    //. Private/Protected Fields
    private float MAX_ITEM_UPSCALE = 1.2f;

    //. SerializeFields
    [HeaderAttribute("Display Times")]
    [SerializeField]
    private float m_TimeToScale = 0.3f;
    [SerializeField]
    private float m_IdleTime = 2f;
    [SerializeField]
    private BoxCollider2D m_ItemAnchor;

    //. Other
    private FoodItem m_Item;
    private Timer m_DisplayTimer = new Timer(0f);
    private eTimerState m_TimerState;
    private Action<ReminderBubble> m_OnDone;
    private FoodItemSlot m_TargetSlot;
    // Scaling
    private Vector3 m_StartScale = Vector3.zero;
    private Vector3 m_EndScale = Vector3.one;

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        // Waits offscreen at minimum scale until Show.
        transform.position = OFFSCREEN_POSITION;
        transform.localScale = MIN_SCALE;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        // Pause freezes both the scaling and the idle countdown.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_DisplayTimer.Update();
    }

    /// <summary>
    /// Show the bubble and scale up.
    /// </summary>
    /// <param name="foodItem">The food item to remind of.</param>
    /// <param name="targetSlot">The slot the item should be packed into.</param>
    /// <param name="onDone">Callback for when the bubble is done.</param>
    public void Show(FoodItem foodItem, FoodItemSlot targetSlot, Action<ReminderBubble> onDone)
    {
        m_OnDone = onDone;

        // Save target slot so that it can clear it out onDone
        m_TargetSlot = targetSlot;

        // Move the ReminderBubble over to target slot
        transform.position = targetSlot.ReminderAnchor.position + BUBBLE_REMINDER_OFFSET;

        // Create the reminded item in ReminderBubble
        if (foodItem != null)
        {
            // A copy is displayed. It is destroyed in OnDone, and the passed item is left
            // untouched.
            m_Item = Instantiate(foodItem);
            m_Item.gameObject.SetActive(true);
            m_Item.ShowDraggedVisual();
            m_Item.Disable();
            m_Item.IsDraggable = false;
            m_Item.transform.parent = m_ItemAnchor.transform;
            m_Item.transform.localPosition = Vector3.zero;
            m_Item.transform.localEulerAngles = Vector3.zero;
            m_Item.transform.localScale = Vector3.one;
            m_Item.PositionWithinBounds(m_ItemAnchor.bounds, m_ItemAnchor.transform.lossyScale, MAX_ITEM_UPSCALE);
        }

        ScaleUp();
    }

    /// <summary>
    /// Hide the bubble.
    /// </summary>
    public void Hide()
    {
        // Ignored when already hidden or already shrinking.
        if (m_TimerState == eTimerState.STOPPED || m_TimerState == eTimerState.SCALING_DOWN)
        {
            return;
        }

        // Stop and scale down
        float timeToScaleDown = (m_TimerState == eTimerState.SCALING_UP)
            ? m_DisplayTimer.TimeSpent
            : m_TimeToScale;
        // The state must be set before Scale, which picks its target from it. Interrupting a
        // scale-up shrinks in the time spent so far: 0.2 s into a 0.3 s grow, it shrinks in 0.2 s.
        m_TimerState = eTimerState.SCALING_DOWN;
        Scale(timeToScaleDown);
    }

    /// <summary>
    /// Start scaling up the bubble.
    /// </summary>
    private void ScaleUp()
    {
        m_TimerState = eTimerState.SCALING_UP;
        Scale(m_TimeToScale);
    }

    /// <summary>
    /// Start scaling down the bubble.
    /// </summary>
    private void ScaleDown()
    {
        m_TimerState = eTimerState.SCALING_DOWN;
        Scale(m_TimeToScale);
    }

    /// <summary>
    /// Scale from the bubble's current scale to it's goal scale over t time.
    /// </summary>
    /// <param name="scaleTime">How long the scaling takes.</param>
    private void Scale(float scaleTime)
    {
        // Set scales
        m_StartScale = transform.localScale;
        // Every state except SCALING_UP targets MIN_SCALE.
        m_EndScale = (m_TimerState == eTimerState.SCALING_UP)
            ? MAX_SCALE
            : MIN_SCALE;

        // Start scaling
        m_DisplayTimer.m_OnUpdate = OnScaling;
        m_DisplayTimer.m_OnDone = OnScalingDone;
        m_DisplayTimer.Start(scaleTime);
    }

    /// <summary>
    /// Callback for while the bubble is scaling, updates scale between m_StartScale and m_EndScale.
    /// </summary>
    private void OnScaling()
    {
        // Starts from the scale at the moment of the call, so an interrupted scale continues
        // without a jump.
        transform.localScale = Vector3.LerpUnclamped(m_StartScale, m_EndScale, m_DisplayTimer.Ratio);
    }

    /// <summary>
    /// Callback for when the bubble is done scaling.
    /// If we just scaled up, start the idle timer.
    /// If we just scaled down, finish the bubble.
    /// </summary>
    private void OnScalingDone()
    {
        // A finished scale-up leads to idle. A finished scale-down, whether from Hide or after
        // idle, ends the bubble.
        if (m_TimerState == eTimerState.SCALING_UP)
        {
            StartIdleTimer();
        }
        else
        {
            OnDone();
        }
    }

    /// <summary>
    /// Start the idle timer, at the end of which it will start to scale down.
    /// </summary>
    private void StartIdleTimer()
    {
        m_TimerState = eTimerState.IDLE;
        // Snaps to full size in case the last lerp frame fell short.
        transform.localScale = MAX_SCALE;

        // Cleared so OnScaling stops lerping during idle.
        m_DisplayTimer.m_OnUpdate = null;
        m_DisplayTimer.m_OnDone = ScaleDown;
        m_DisplayTimer.Start(m_IdleTime);
    }

    /// <summary>
    /// Callback for when the bubble is done. Destroy the item if it is instantiated.
    /// </summary>
    private void OnDone()
    {
        // STOPPED makes later Hide calls no-ops, and the offscreen, min-scale reset leaves the
        // bubble ready for reuse.
        m_TimerState = eTimerState.STOPPED;
        transform.position = OFFSCREEN_POSITION;
        transform.localScale = MIN_SCALE;

        if (m_Item != null)
        {
            Destroy(m_Item.gameObject);
        }

        if (m_OnDone != null)
        {
            // Invoked at most once per Show.
            m_OnDone(this);
            m_OnDone = null;
        }
    }
}
