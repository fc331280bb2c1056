/*
 * Runs a scroller as a conveyor belt. It waits one second, ramps up to a steady idle scroll, and
 * hands control to the inherited momentum scrolling during drags and auto-scroll. A state field
 * advances once per unpaused Update, and a timer callback moves STARTUP to IDLE_SCROLL. A touch
 * pauses the belt; releasing it waits for momentum to reach zero and then restarts the cycle from
 * STATIC.
 */
using UnityEngine;

public class ConveyorBeltBehaviour : MomentumScrollBehaviour
{
	private enum eScrollState
	{
		STATIC,
		PAUSE,
		WAIT_FOR_STATIC,
		STARTUP,
		IDLE_SCROLL,
		AUTO_SCROLL
	}
	
	private const float AUTO_SCROLL_VELOCITY = 50f;
	private const float STARTUP_TIME = 1f;
	
	private eScrollState m_ScrollState;
	
	private Timer m_Timer = new Timer(0f);
	private bool m_HasDecelerated;
	
	public ConveyorBeltBehaviour(ScrollItemController scrollItemController) : base (scrollItemController)
	{
		m_CurrentVelocity = 0f;
		
		// Assigning rather than adding makes OnStartupTimerDone the timer's only done handler.
		m_Timer.m_OnDone = OnStartupTimerDone;
	}
	
	~ConveyorBeltBehaviour()
	{
		m_Timer.m_OnDone -= OnStartupTimerDone;	
	}
	
	override public void Update()
	{
		if (PauseManager.Instance.IsPaused)
		{
            return;
        }
        
		// Cleared every frame, so the guarded Deccelerate below applies base deceleration at most
		// once per frame, however often it is called.
		m_HasDecelerated = false;
		
		UpdateState();
	}
	
	public void ResumeAutoScroll()
	{
		m_ScrollState = eScrollState.STATIC;
	}
	
	public void SetAutoScroll()
	{
		m_ScrollState = eScrollState.AUTO_SCROLL;
	}

	public void PauseIdleScroll()
	{
		if (m_ScrollState != eScrollState.AUTO_SCROLL) // Will not pause when already auto-scrolling
		{
			m_ScrollState = eScrollState.PAUSE;
		}
	}
	
	void OnStartupTimerDone()
	{
		m_ScrollState = eScrollState.IDLE_SCROLL;
	}
	
	void UpdateState()
	{
		switch (m_ScrollState)
		{
			case eScrollState.STATIC:
			{
				m_CurrentVelocity = 0f;
				// The cycle starts here from zero speed, with a one-second wait before idle
				// scrolling.
				m_Timer.Start(STARTUP_TIME);
				m_ScrollState = eScrollState.STARTUP;
			}
			break;
			
			case eScrollState.STARTUP:
			{
				m_Timer.Update();
			}
			break;
			
			case eScrollState.IDLE_SCROLL:
			{
				// Speed grows by AUTO_SCROLL_VELOCITY per second and is capped at it, so from 0 it
				// reaches 50 after one second. At a 1/60 s delta it gains about 0.83 per frame.
				if (m_CurrentVelocity < AUTO_SCROLL_VELOCITY)
				{
					m_CurrentVelocity = Mathf.Min(m_CurrentVelocity + (Time.deltaTime * AUTO_SCROLL_VELOCITY), AUTO_SCROLL_VELOCITY);
				}

				Scroll();
			}
			break;

			case eScrollState.WAIT_FOR_STATIC:
			{
				if (m_IsScrolling)
				{
					// If we are still scrolling (if we are dragging, or something else is controlling us) 
					// we should update our MomentumScrollBehaviour
					// else we will do our own deceleration
					base.Update();
				}
				else
				{
					Deccelerate();
				}

				// A zero or negative velocity restarts the idle cycle through STATIC.
				if (m_CurrentVelocity <= 0f)
				{
					m_ScrollState = eScrollState.STATIC;
				}
			}
			break;

			case eScrollState.AUTO_SCROLL:
			{
				base.Update();

				if (m_CurrentVelocity <= 0f)
				{
					// PAUSE has no case, so the belt then stays still until a touch ends,
					// ResumeAutoScroll or SetAutoScroll is called.
					m_ScrollState = eScrollState.PAUSE;
				}
			}
			break;
		}
	}
	
	override protected void Deccelerate()
	{
		if (!m_HasDecelerated)
		{
			base.Deccelerate();
			m_HasDecelerated = true;
		}
	}
    
    override public bool OnScrollTouchStart(ScrollTouchController scrollTouchCtrl)
    {
	    // Unlike PauseIdleScroll, a touch pauses even during AUTO_SCROLL.
	    m_ScrollState = eScrollState.PAUSE;

		return base.OnScrollTouchStart(scrollTouchCtrl);
    }
    
    override public void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
    {
        base.OnScrollTouchEnd(scrollTouchCtrl);
        m_ScrollState = eScrollState.WAIT_FOR_STATIC;
    }
}
