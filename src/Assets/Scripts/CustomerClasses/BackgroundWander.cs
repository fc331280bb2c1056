/*
 * Walks a customer across a background strip. Initialize(customer, callback) parents the customer
 * under an anchor, puts this object at the exit-side corner of the bounds and enables wandering.
 * Each heading change, from the base timer or the wait timer, either pauses the walker in the
 * happy idle for a random time or resumes walking on a new heading. It also arms the exit check
 * once the walker is far enough from the exit edge, after which Update hands the walker back
 * through the callback when it returns to that edge.
 */
using System;
using UnityEngine;

public class BackgroundWander : Wander
{
    private const float EXIT_BUFFER = 15f;
    private const float Y_OFFSET = 185f;
    private const float MIN_SPEED = 5f;
    private const float MAX_SPEED = 55f;

    private Action<BackgroundWander> m_OnWanderComplete;

    [Header("BackgroundWander")]
    [SerializeField]
    private Transform m_CustomerAnchor;
    [SerializeField]
    private bool m_ExitIsOnLeft;

    [Header("Waiting")]
    [SerializeField]
    [Range(0f, 1f)]
    private float m_ChanceToWait;
    [SerializeField]
    private MinMaxFloat m_WaitTimeMinMax;

    private bool m_CheckForExit;

    private Customer m_Customer;

    private bool m_IsWaiting;
    private Timer m_WaitTimer = new Timer(0f);

    public Customer Customer
    {
        get
        {
            return m_Customer;
        }
    }
    /// <summary>
    /// Turns off the base auto-initialise before base.Awake runs, so bounds, the heading timer and
    /// wandering start only when Initialize(customer, ...) is called.
    /// </summary>
    protected override void Awake()
    {
        m_InitializeOnAwake = false;

        base.Awake();

        m_WanderEnabled = false;
    }

    protected override void Update()
    {
        base.Update();

        // base.Update has already moved the walker this frame; the exit check and the wait timer
        // only advance while unpaused and enabled.
        if(PauseManager.Instance.IsPaused || !m_WanderEnabled)
        {
            return;
        }

        UpdateFacing();

        CheckForExit();

        m_WaitTimer.Update();
    }
    
    public void Initialize(Customer customer, Action<BackgroundWander> onWanderComplete)
    {
        Initialize();

        if(customer != null)
        {
            m_Flip = true;
            m_Customer = customer;

            m_OnWanderComplete = onWanderComplete;

            // When a wait ends GetNewHeading runs again, and it may roll another wait.
            m_WaitTimer.m_OnDone = GetNewHeading;

            m_Customer.transform.parent = m_CustomerAnchor.transform;



            m_Customer.transform.localPosition = new Vector3(0f, Y_OFFSET, 0f);
            m_Customer.transform.localScale = Vector3.one;

            // Need to manually move because the bounds will move as the wander moves
            transform.position = m_ExitIsOnLeft ? m_Bounds.min : m_Bounds.max;
            // Lerp clamps the anchor's world X scale to 0..1, so a scale of 0.5 gives a speed of
            // 30 and any scale of 1 or more gives 55.
            m_Speed = Mathf.Lerp(MIN_SPEED, MAX_SPEED, m_CustomerAnchor.lossyScale.x);
            m_Customer.PlayWalkingAnimation(true);

            m_WanderEnabled = true;

            // Base initialisation only searches this object's children for a Flipper, so one is
            // added to the anchor if none was found; its Initialize records the current rotation
            // as the original facing.
            if(m_FlipController == null)
            {
                m_FlipController = m_CustomerAnchor.gameObject.AddComponent<Flipper>();
            }

            m_FlipController.Initialize();
        }
    }

    private void UpdateFacing()
    {
        if(!m_WanderEnabled)
        {
            return;
        }
    }

    private void CheckForExit()
    {
        if(m_WanderEnabled && m_Customer != null && m_CheckForExit)
        {
            if((m_ExitIsOnLeft && transform.position.x < m_Bounds.min.x + EXIT_BUFFER) || (!m_ExitIsOnLeft && transform.position.x > m_Bounds.max.x - EXIT_BUFFER))
            {
                OnWanderComplete();
            }
        }
    }

    protected override void GetNewHeading()
    {
        if(m_Customer != null)
        {
            // The walker starts at the exit corner, so exit checking waits until it is more than
            // EXIT_BUFFER from that edge; otherwise it would complete at once.
            if((m_ExitIsOnLeft && transform.position.x > m_Bounds.min.x + EXIT_BUFFER) || (!m_ExitIsOnLeft && transform.position.x < m_Bounds.max.x - EXIT_BUFFER))
            {
                m_CheckForExit = true;
            }

            if(UnityEngine.Random.Range(0f, 1f) < m_ChanceToWait)
            {
                m_IsWaiting = true;
                m_Customer.UpdateIdleAnimation(3);
                m_WaitTimer.Start(m_WaitTimeMinMax.GetRandomValue());
            }
            else
            {

                m_IsWaiting = false;

                m_Customer.PlayWalkingAnimation(true);
                base.GetNewHeading();
            }
        }
        else
        {
            base.GetNewHeading();
        }
    }

    protected override void UpdateMovement()
    {
        if(!m_IsWaiting)
        {
            base.UpdateMovement();
        }
    }

    /// <summary>
    /// The callback runs before m_Customer is cleared, so the handler can still read Customer.
    /// </summary>
    private void OnWanderComplete()
    {
        m_WanderEnabled = false;
        m_CheckForExit = false;
        
        m_FlipController.FlipToOriginal();

        if(m_OnWanderComplete != null)
        {
            m_OnWanderComplete(this);
        }

        m_Customer = null;
    }
 
}
