using UnityEngine;

/// <summary>
/// Plays the child particle pulse once and raises OnDoneDelegate when the timer for that pulse runs
/// out, or at once when stopped with callbacks.
/// </summary>
public class PulseTapHint : MonoBehaviour
{
    protected const float           HINT_DEPTH = -100;
    protected ParticleSystem        m_ParticlePulse;
    protected System.Action         m_OnDone;
    protected Timer                 m_SystemTimer = new Timer(0f);

	
	//-----------------------------------------------------------------
    /// <summary>
    /// On Done Delegate property.
    /// Called when the tap hint is done.
    /// </summary>
    public System.Action OnDoneDelegate
    {
        get { return m_OnDone;  }
        set { m_OnDone = value; }
    }
	
    //-----------------------------------------------------------------
	// Use this for initialization
	protected virtual void Awake()
    {
        m_ParticlePulse = GetComponentInChildren<ParticleSystem>();
        m_SystemTimer.m_OnDone = OnTimerDone;
	}
	
    //-----------------------------------------------------------------
    // Update is called once per frame
    protected void Update()
    {
        // While paused the timer does not advance, so the done callback waits until the game
        // resumes.
        if (PauseManager.Instance.IsPaused) {
            return;
        }

        OnUpdate();
	}
	
    //-----------------------------------------------------------------
    protected virtual void OnDestroy()
    {
        // Detaches the timer from this component so a later timer completion cannot call back into
        // a destroyed object.
        m_SystemTimer.m_OnDone = null;
    }
     
    //-----------------------------------------------------------------
    /// <summary>
    /// Starts the hint and moves it to the desired position.
    /// </summary>
    /// <param name="position">Position of the hint.</param>
    public void StartHint( Vector3 position )
    {
        // Any z passed in is replaced, so every hint sits at the same depth.
        position.z = HINT_DEPTH;
        transform.position = position;
        StartHint();
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// Starts the hint.
    /// </summary>
    public virtual void StartHint()
	{
        // Without a child particle system the timer never starts, so StartHint alone never raises
        // the done callback.
        if (m_ParticlePulse != null)
        {
            m_ParticlePulse.Play(true);
            // The timer lasts one main duration of the particle system.
            m_SystemTimer.Start( m_ParticlePulse.main.duration );
        }
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// Stops the hint.
    /// </summary>
	public virtual void StopHint()
	{
        StopHint(true);
    }

    //-----------------------------------------------------------------
    /// <summary>
    /// Stops the hint.
    /// </summary>
    /// <param name="withCallbacks">If set to true, there will be delegate callbacks when done.</param>
    public virtual void StopHint( bool withCallbacks )
    {
        if (m_ParticlePulse != null)
        {
            m_ParticlePulse.Stop(true);
        }
        m_SystemTimer.Stop();

        if ( withCallbacks )
		{
			// This goes through the same path as the timer finishing, so listeners cannot tell a
			// manual stop from a natural end.
			OnTimerDone();
		}
    }

    //-----------------------------------------------------------------
    protected virtual void OnUpdate()
    {
        m_SystemTimer.Update();
    }

    //-----------------------------------------------------------------
    protected void OnTimerDone()
    {
        if (m_OnDone != null)
        {
            m_OnDone();
        }
    }
}
