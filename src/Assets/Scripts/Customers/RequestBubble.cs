/*
 * Shows a requested treat inside a bubble that pops in, can be enlarged by the player, and shrinks
 * back on its own. Initialize must run first. It caches the treat anchor's starting scale and
 * position and wires the two buttons and the inactivity timer to Grow and Shrink; Destroy unwires
 * them. SetTreat clears any earlier treat through ResetValues, parents and fits the new one, then
 * plays the appear tween. Grow and Shrink move the bubble between two depths and layers and tween
 * both anchors together. Grow starts the timer whose end calls Shrink.
 */
using System.Collections;
using UnityEngine;
using TelraTia.Extensions;


/// <summary>
/// Manage the bubble that hosts and encloses the treat.
/// A bubble means for the player to know what treat is being requested.
/// this script controls the scaling mechanics on the bubble.
/// </summary>
public class RequestBubble : MonoBehaviour
{
    private const float APPEAR_TIME                     = 1.00f;
    private const float DISAPPEAR_TIME                  = 0.35f;
    private const float GROW_SHRINK_TIME                = 0.25f;
    private const float INACTIVITY_TIME                 = 3.5f;

    private static readonly Vector3 APPEAR_SCALE        = Vector3.one;
    private static readonly Vector3 DISAPPEAR_SCALE     = new Vector3(0.001f, 0.001f, 0.0001f);
    private static readonly Vector3 BUBBLE_BIG_SCALE    = Vector3.one;
    private static readonly Vector3 TREAT_ANCHOR_OFFSET = new Vector3(0.0f, 0.0f, -1.0f);

    [Header("Grow/Shrink")]
    [SerializeField] private UIButton m_GrowButton = default;
    [SerializeField] private UIButton m_ShrinkButton = default;
    [SerializeField] private float m_SmallDepth = default;
    [SerializeField] private float m_LargeDepth = -25.00f;

    [Header("Treat")]
    [SerializeField] private GameObject m_TreatAnchor = default;
    private Vector3 m_InitialTreatAnchorScale = Vector3.one;
    private TreatContainer m_Treat = null;
    private Collider2D m_TreatZone = null;
    private Timer m_InactivityTimer = new Timer(0.0f);

    [Header("Bubble")]
    [SerializeField] private GameObject m_BubbleAnchor = default;
    [SerializeField] private Pulse m_Pulse = null;
    [SerializeField] private Vector3 m_BubbleSmallScale = Vector3.one;
    private Vector3 m_InitialTreatAnchorPosition = Vector3.zero;

    [Header("Scaling")]
    [SerializeField] private BouncyScale m_DisappearBounce = null;

    protected void Update()
    {
        // The timer is not advanced while paused, so the auto-shrink countdown freezes.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_InactivityTimer.Update();
    }

    protected void Destroy()
    {
        m_GrowButton.ButtonFiredResponse -= Grow;
        m_ShrinkButton.ButtonDownResponse -= Shrink;

        m_InactivityTimer.m_OnDone -= Shrink;

    }

    public void Initialize()
    {
        // Without a collider, the anchor scale stays one and treats are not fitted to bounds.
        m_TreatZone = m_TreatAnchor.GetComponent<Collider2D>();
        if (m_TreatZone != null)
        {
            m_InitialTreatAnchorScale = m_TreatZone.transform.localScale;
        }
        m_InitialTreatAnchorPosition = m_TreatAnchor.transform.localPosition;

        ResetValues();

        m_ShrinkButton.gameObject.SetActive(false);

        m_GrowButton.ButtonFiredResponse += Grow;
        m_ShrinkButton.ButtonDownResponse += Shrink;

        m_InactivityTimer.m_OnDone += Shrink;

        m_DisappearBounce.Initialize();

    }

    public void SetupAnchor(int index)
    {
        // Each index moves the treat anchor one more unit along -z: index 2 sits 2 units lower in
        // z than index 0.
        m_TreatAnchor.transform.localPosition = (m_InitialTreatAnchorPosition + ((float)index * TREAT_ANCHOR_OFFSET));
    }

    public void SetTreat(TreatContainer treat, System.Action onBubbleAppeared, GameObject onBubbleAppearedTarget)
    {
        ResetValues();

        // A null treat still clears the old treat and plays the appear tween.
        if (treat != null)
        {
            m_Treat = treat;
            m_Treat.transform.parent = m_TreatAnchor.transform;
            m_Treat.transform.localScale = Vector3.one;
            m_Treat.transform.localEulerAngles = Vector3.zero;
            m_Treat.transform.localPosition = Vector3.zero;

            if (m_TreatZone != null)
            {
                // The treat is fitted to the collider first; the per-treat factor below then
                // scales that fitted size.
                m_Treat.PositionWithinBounds(m_TreatZone.bounds, m_TreatZone.transform.lossyScale, 2f);
            }

            m_Treat.transform.localScale *= m_Treat.RequestBubbleScaleFactor;
        }

        Appear(onBubbleAppeared, onBubbleAppearedTarget);
    }

    public void StartPulsing()
    {
        if (!m_Pulse.IsEnabled)
        {
            m_Pulse.IsEnabled = true;
        }
    }

    //DISAPPEAR
    public void Disappear()
    {
        m_DisappearBounce.StartBounce();
    }

    public void Disappear(System.Action onBubbleDisappeared)
    {
        m_DisappearBounce.StartBounce(onBubbleDisappeared);
    }

    /// <summary>
    /// onBubbleAppeared must not be null, since its method name is read. iTween calls back by name
    /// on the target GameObject, so a method with that name must exist on a component there.
    /// </summary>
    private void Appear(System.Action onBubbleAppeared, GameObject targetGameObject)
    {
        Hashtable appearArgs = new Hashtable();
        appearArgs.Add("time", APPEAR_TIME);
        appearArgs.Add("scale", APPEAR_SCALE);
        appearArgs.Add("easetype", iTween.EaseType.easeOutElastic);
        appearArgs.Add("oncomplete", onBubbleAppeared.Method.Name);
        appearArgs.Add("oncompletetarget", targetGameObject);
        iTween.ScaleTo(gameObject, appearArgs);

        AudioManager.Instance.PlaySFX("SSCICI_IG_WishIN");
    }

    private void ResetValues()
    {
        m_Pulse.IsEnabled = false;

        // Tweens are stopped first so a running appear, grow or shrink tween cannot overwrite the
        // reset scales. The bubble then restarts at a near-zero scale, ready to appear.
        iTween.Stop(gameObject);

        Vector3 newPos = transform.position;
        newPos.z = m_SmallDepth;
        transform.position = newPos;

        m_TreatAnchor.transform.localScale = m_InitialTreatAnchorScale;
        m_BubbleAnchor.transform.localScale = m_BubbleSmallScale;
        transform.localScale = DISAPPEAR_SCALE;

        if (m_Treat != null)
        {
            Destroy(m_Treat.gameObject);
            m_Treat = null;
        }
    }

    private void Grow()
    {
        // The UI layer and the larger depth bring the enlarged bubble to the front.
        gameObject.ChangeLayersRecursively("UI");

        Vector3 newPos = transform.position;
        newPos.z = m_LargeDepth;
        transform.position = newPos;

        Hashtable growArgs = new Hashtable();
        growArgs.Add("time", GROW_SHRINK_TIME);
        growArgs.Add("easetype", iTween.EaseType.easeOutQuad);

        //new grow amount would be -
        //current scale multiplied by the ratio of the target crutch (BUBBLE_BIG_SCALE) to big growing origin (m_BubbleSmallScale)

        growArgs.Add("scale", new Vector3(
             m_InitialTreatAnchorScale.x * (BUBBLE_BIG_SCALE.x / m_BubbleSmallScale.x),
              m_InitialTreatAnchorScale.y * (BUBBLE_BIG_SCALE.y / m_BubbleSmallScale.y),
              m_InitialTreatAnchorScale.z));

        // The treat anchor grows by the same x and y ratio as the bubble anchor. With a small
        // bubble scale of 0.5 and an initial anchor scale of 1, it tweens to 2, while z stays
        // unchanged.
        iTween.ScaleTo(m_TreatAnchor, growArgs);

        // The argument table is reused. The old scale key is removed first because Hashtable.Add
        // throws on a duplicate key.
        growArgs.Remove("scale");
        growArgs.Add("scale", BUBBLE_BIG_SCALE);

        iTween.ScaleTo(m_BubbleAnchor, growArgs);

        m_GrowButton.gameObject.SetActive(false);
        m_ShrinkButton.gameObject.SetActive(true);

        // When the timer ends it calls Shrink, so an enlarged bubble left alone closes by itself.
        m_InactivityTimer.Start(3.75f);
    }

    private void Shrink()
    {
        // Reverses Grow: the bubble returns to the Default layer and the small depth, both anchors
        // tween back, the buttons swap, and the countdown stops so it cannot call Shrink again.
        gameObject.ChangeLayersRecursively("Default");

        Vector3 newPos = transform.position;
        newPos.z = m_SmallDepth;
        transform.position = newPos;

        Hashtable shrinkArgs = new Hashtable();
        shrinkArgs.Add("time", GROW_SHRINK_TIME);
        shrinkArgs.Add("easetype", iTween.EaseType.easeInBack);
        shrinkArgs.Add("scale", m_InitialTreatAnchorScale);
        iTween.ScaleTo(m_TreatAnchor, shrinkArgs);

        shrinkArgs.Remove("scale");
        shrinkArgs.Add("scale", m_BubbleSmallScale);
        iTween.ScaleTo(m_BubbleAnchor, shrinkArgs);

        m_GrowButton.gameObject.SetActive(true);
        m_ShrinkButton.gameObject.SetActive(false);

        m_InactivityTimer.Stop();
    }
}
