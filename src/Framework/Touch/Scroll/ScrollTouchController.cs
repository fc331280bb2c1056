using UnityEngine;

/// <summary>
/// Follows the finger on a ScrollItemController: where it started, how far and how fast it moves along x,
/// and whether it is still a press (TouchDown) or has become a scroll (TouchScroll).
/// </summary>
public class ScrollTouchController
{
	public enum TouchSubStates
	{
		TouchNone,
		TouchDown,
		TouchScroll
	}

	#region Constants

	/// <summary>Seconds without moving before the lift after which a touch is not a flick anymore.</summary>
	private const float FLICK_MAX_HOLD_TIME = 0.15f;

	#endregion

	#region Member variables

	/// <summary>World distance the finger must travel along x before the touch scrolls.</summary>
	public float						m_ScrollThreshold		= 10.0f;

	protected ScrollItemController		m_ScrollItemController	= null;
	protected TouchSubStates			m_TouchSubState			= TouchSubStates.TouchNone;
	protected int						m_FingerId				= -1;
	protected Vector3					m_StartPosition			= Vector3.zero;
	protected Vector3					m_LastPosition			= Vector3.zero;
	protected float						m_LastTime				= 0.0f;
	protected float						m_DeltaPosition			= 0.0f;
	protected float						m_Velocity				= 0.0f;

	#endregion

	#region Properties

	public TouchSubStates TouchSubState
	{
		get { return m_TouchSubState; }
	}

	/// <summary>The finger's move along x since the last event, in world units.</summary>
	public float DeltaPosition
	{
		get { return m_DeltaPosition; }
	}

	/// <summary>The finger's velocity along x, in world units per second.</summary>
	public float Velocity
	{
		get { return m_Velocity; }
	}

	/// <summary>The finger's world position when it went down.</summary>
	public Vector3 StartPosition
	{
		get { return m_StartPosition; }
	}

	#endregion

	#region Constructor

	public ScrollTouchController(ScrollItemController scrollItemController)
	{
		m_ScrollItemController = scrollItemController;
	}

	#endregion

	#region Touches

	public bool OnTouchBegan(TouchEvent evt)
	{
		if (m_TouchSubState != TouchSubStates.TouchNone)
		{
			return false;
		}

		m_FingerId			= evt.fingerId;
		m_StartPosition		= m_ScrollItemController.ScreenToWorldPoint(evt.position);
		m_LastPosition		= m_StartPosition;
		m_LastTime			= Time.time;
		m_DeltaPosition		= 0.0f;
		m_Velocity			= 0.0f;
		m_TouchSubState		= TouchSubStates.TouchDown;

		if (!m_ScrollItemController.OnTouchStart(this))
		{
			m_TouchSubState	= TouchSubStates.TouchNone;
			m_FingerId		= -1;
			return false;
		}

		return true;
	}

	public void OnTouchMoved(TouchEvent evt)
	{
		if (m_TouchSubState == TouchSubStates.TouchNone || evt.fingerId != m_FingerId)
		{
			return;
		}

		UpdatePosition(evt);

		if (m_TouchSubState == TouchSubStates.TouchDown && Mathf.Abs(m_LastPosition.x - m_StartPosition.x) > m_ScrollThreshold)
		{
			m_TouchSubState = TouchSubStates.TouchScroll;
			// The whole travel since the press is scrolled at once
			m_DeltaPosition = m_LastPosition.x - m_StartPosition.x;
		}

		m_ScrollItemController.OnTouchMove(this);
	}

	public void OnTouchEnded(TouchEvent evt)
	{
		if (m_TouchSubState == TouchSubStates.TouchNone || evt.fingerId != m_FingerId)
		{
			return;
		}

		float holdTime = Time.time - m_LastTime;
		UpdatePosition(evt);
		if (holdTime > FLICK_MAX_HOLD_TIME)
		{
			m_Velocity = 0.0f;
		}

		m_ScrollItemController.OnTouchEnd(this);

		m_TouchSubState	= TouchSubStates.TouchNone;
		m_FingerId		= -1;
	}

	#endregion

	#region Private Methods

	private void UpdatePosition(TouchEvent evt)
	{
		Vector3 position	= m_ScrollItemController.ScreenToWorldPoint(evt.position);
		m_DeltaPosition		= position.x - m_LastPosition.x;

		float deltaTime = Time.time - m_LastTime;
		if (deltaTime <= 0.0f)
		{
			deltaTime = Time.deltaTime;
		}
		if (deltaTime > 0.0f && m_DeltaPosition != 0.0f)
		{
			m_Velocity = m_DeltaPosition / deltaTime;
		}

		m_LastPosition	= position;
		m_LastTime		= Time.time;
	}

	#endregion
}
