/*
 * Steers an object around inside a 2D box collider's bounds. A timer periodically turns the target
 * heading by a random angle, and the current heading rotates toward it at a fixed angular rate.
 * Bounds checking bends the target heading back inward near the edges, and the object moves along
 * the current heading at m_Speed. Update runs these steps in that order on each unpaused frame
 * while wandering is enabled. Subclasses hook into GetNewHeading, UpdateMovement and UpdateFlip.
 */
using UnityEngine;

public class Wander : MonoBehaviour
{
    [SerializeField]
    protected bool m_Flip;
    [SerializeField]
    protected BoxCollider2D m_BoundsCollider;
    /// <summary>
    /// Cached world bounds and the collider position they were read at; CheckBounds re-reads the
    /// bounds when the collider moves.
    /// </summary>
    protected Bounds m_Bounds;
    protected Vector3 m_CurrentBoundsPosition;
    protected Flipper m_FlipController;

    protected bool m_WanderEnabled;
    protected bool m_Initialized;
    [Header("Movement")]
    [SerializeField]
    protected float m_Speed = 10f;
    [SerializeField]
    protected float m_LookAheadDistance = 10f;
    [SerializeField]
    protected float m_MaxAvoidanceForce = 10f;

    [Header("Direction Update Info")]
    [SerializeField]
    protected float m_AngularVelocity = 10f;
    [SerializeField]
    protected float m_MaxHeadingChange = 15f;
    [SerializeField]
    protected float m_HeadingChangeInterval = 2f;
    [Header("")]
    [SerializeField]
    protected bool m_InitializeOnAwake = true;
    protected Vector3 m_CurrentHeading = Vector3.zero;
    protected Vector3 m_TargetHeading = Vector3.zero;


    protected Timer m_Timer = new Timer(0f);

    public bool WanderEnabled
    {
        get
        {
            return m_WanderEnabled;
        }
        set
        {
            m_WanderEnabled = value;
        }
    }

    public BoxCollider2D BoundsCollider
    {
        get
        {
            return m_BoundsCollider;
        }
        set
        {
            m_BoundsCollider = value;
            SetBounds();
        }
    }

    protected virtual void Awake()
    {
        if(m_InitializeOnAwake)
        {
            Initialize();
        }
    }

    protected virtual void Update()
    {
        if(m_WanderEnabled && !PauseManager.Instance.IsPaused)
        {
            m_Timer.Update();

            UpdateHeading();

            CheckBounds();

            UpdateMovement();
        }
    }
    
    /// <summary>
    /// Runs once, and later calls do nothing. The start heading has random X and Y in -1..1. The
    /// heading timer's done callback is GetNewHeading, which restarts the timer.
    /// </summary>
    public void Initialize()
    {
        if(!m_Initialized)
        {
            SetBounds();

            float x = UnityEngine.Random.Range(-1f, 1f);
            float y = UnityEngine.Random.Range(-1f, 1f);

            m_FlipController = GetComponentInChildren<Flipper>();

            m_CurrentHeading = new Vector3(x, y, 0f);
            m_TargetHeading = new Vector3(x, y, 0f);

            m_Timer.m_OnDone = GetNewHeading;
            m_Timer.Start(m_HeadingChangeInterval);

            m_WanderEnabled = true;

            m_Initialized = true;
        }
    }

    protected void SetBounds()
    {
        if(m_BoundsCollider != null)
        {
            m_Bounds = m_BoundsCollider.bounds;
            m_CurrentBoundsPosition = m_BoundsCollider.transform.position;
        }
    }

    protected void UpdateHeading()
    {
        if(m_CurrentHeading != m_TargetHeading)
        {
            // A max magnitude delta of 0 keeps the heading's length. The angular velocity is in
            // radians per second, so 10 over a 0.02 s frame turns at most 0.2 radians. Facing is
            // only updated while the heading is still turning.
            m_CurrentHeading = Vector3.RotateTowards(m_CurrentHeading, m_TargetHeading, m_AngularVelocity * Time.deltaTime, 0f);
            UpdateFlip();
        }
    }

    protected virtual void UpdateFlip()
    {
        if(m_Flip && m_FlipController != null)
        {
            // An X of exactly 0 counts as facing reverse.
            if(m_CurrentHeading.x > 0)
            {
                m_FlipController.FlipToOriginal();
            }
            else
            {
                m_FlipController.FlipToReverse();
            }
        }
    }

    protected void CheckBounds()
    {
        // A zero size means no bounds were read, so steering is skipped.
        if(m_Bounds.size == Vector3.zero)
        {
            return;
        }

        if(m_BoundsCollider.transform.position != m_CurrentBoundsPosition)
        {
            SetBounds();
        }

        Vector3 avoidance = Vector3.zero;

        Vector3 direction = m_TargetHeading.normalized * m_LookAheadDistance;

        Vector3 span = transform.position + direction;

        // A probe point lookahead units along the target heading is tested on each axis. The push
        // grows as the walker nears the edge: with lookahead 10 and force 10, standing 4 units
        // from min.x gives scale 0.6 and an X push of 6, plus a pull toward the centre in Y.
        if(span.x < m_Bounds.min.x)
        {
            float distance = Mathf.Abs(m_Bounds.min.x - transform.position.x);
            float scale = 1 - (distance / m_LookAheadDistance);

            avoidance += new Vector3(m_MaxAvoidanceForce * scale, (m_Bounds.center.y - transform.position.y), 0);
        }
        else if(m_Bounds.max.x < span.x)
        {
            float distance = Mathf.Abs(m_Bounds.max.x - transform.position.x);
            float scale = 1 - (distance / m_LookAheadDistance);

            avoidance += new Vector3(-m_MaxAvoidanceForce * scale, (m_Bounds.center.y - transform.position.y), 0);
        }

        if(span.y < m_Bounds.min.y)
        {
            float distance = Mathf.Abs(m_Bounds.min.y - transform.position.y);
            float scale = 1 -  (distance / m_LookAheadDistance);

            avoidance += new Vector3(m_Bounds.center.x - transform.position.x, m_MaxAvoidanceForce * scale, 0);
        }
        else if(m_Bounds.max.y < span.y)
        {
            float distance = Mathf.Abs(m_Bounds.max.y - transform.position.y);
            float scale = 1 - (distance / m_LookAheadDistance);

            avoidance += new Vector3(m_Bounds.center.x - transform.position.x, -m_MaxAvoidanceForce * scale, 0);
        }

        // The push is added to the lookahead-length vector before normalising, so a longer
        // lookahead weakens the push relative to the current direction.
        m_TargetHeading = (direction + avoidance).normalized;
    }

    protected virtual void UpdateMovement()
    {
        // Aims m_Speed units ahead and steps m_Speed × deltaTime, so the object covers m_Speed
        // units per second whatever the heading's length.
        transform.position = Vector3.MoveTowards(transform.position, transform.position + m_CurrentHeading.normalized * m_Speed, m_Speed * Time.deltaTime);
    }

    protected virtual void GetNewHeading()
    {
        // Quaternion.Euler takes degrees, so a max change of 15 turns the target heading up to 15
        // degrees either way about Z.
        float heading = UnityEngine.Random.Range(-m_MaxHeadingChange, m_MaxHeadingChange);

        m_TargetHeading = (Quaternion.Euler(0, 0, heading) * m_TargetHeading).normalized;

        m_Timer.Start(m_HeadingChangeInterval);
    }
}
