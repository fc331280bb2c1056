using UnityEngine;

public class DelayParticleLoop : MonoBehaviour 
{
	[SerializeField]
	protected bool m_PlayOnAwake;
	[SerializeField]
	protected ParticleSystem m_ParticleSystem;
	protected Timer m_Timer;

	[SerializeField]
	protected float m_TimeInbetween = 3;  // The time between particle loops
	[SerializeField]
	protected float m_InitialTimeInbetween = 3;  // If we are not playing on awake, we do a wait time before we start looping.


	protected void Awake() 
	{
		if(m_ParticleSystem != null)
		{
			if(m_PlayOnAwake) // play
			{
				m_ParticleSystem.Play();
				m_Timer = new Timer(m_TimeInbetween);
				m_Timer.m_OnDone += OnTimerDone;
			}
			else // don't play on awake, this is way we may have different initial loop
			{
				m_Timer = new Timer(m_InitialTimeInbetween);
				m_Timer.m_OnDone += OnTimerDone;
			}
		}
	}


	protected void Update() 
	{
		// The timer only runs once the system has fully stopped and the game isn't paused, so each
		// wait counts from the end of a burst.
		if( m_ParticleSystem != null && 
			!m_ParticleSystem.IsAlive() && 
			!PauseManager.Instance.IsPaused)
		{
			if(m_Timer.IsStarted)
			{
				m_Timer.Update();
			}
			else
			{
				m_Timer.Start();
			}

		}
	}

	protected void OnDestroy()
	{
		if(m_Timer != null)
		{
			m_Timer.m_OnDone -= OnTimerDone;
		}
	}

	/// <summary>
	/// Plays the next loop and switches the delay to m_TimeInbetween, so the initial delay only
	/// ever applies to the first wait.
	/// </summary>
	private void OnTimerDone()
	{
		m_ParticleSystem.Play();
		m_Timer.StartTime = m_TimeInbetween;
	}

}
