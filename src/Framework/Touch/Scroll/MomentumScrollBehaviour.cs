using UnityEngine;

/// <summary>
/// How a ScrollItemController moves: the content follows the finger while it drags, glides on after a flick
/// and slows down, and travels at a given velocity to the item it is asked to scroll to.
/// Velocities are speeds (never negative) along the current direction.
/// </summary>
public class MomentumScrollBehaviour
{
	#region Member variables

	/// <summary>The current speed of the content, in world units per second.</summary>
	public float						m_CurrentVelocity		= 0.0f;

	/// <summary>Whether the content is being moved: dragged, gliding after a flick or going to a target.</summary>
	public bool							m_IsScrolling			= false;

	public float						m_Decceleration			= 3000.0f;
	public float						m_MinFlickVelocity		= 300.0f;
	public float						m_MaxVelocity			= 6000.0f;

	protected ScrollItemController		m_ScrollItemController	= null;
	protected float						m_Direction				= 1.0f;
	protected bool						m_IsScrollable			= true;
	protected bool						m_IsDragging			= false;
	protected bool						m_HasTarget				= false;
	protected float						m_TargetPosition		= 0.0f;

	#endregion

	#region Properties

	/// <summary>
	/// Whether the finger can scroll the content (the scroller can still scroll itself to an item).
	/// </summary>
	public bool IsScrollable
	{
		get { return m_IsScrollable; }
		set
		{
			m_IsScrollable = value;
			if (!m_IsScrollable)
			{
				m_IsDragging = false;
			}
		}
	}

	#endregion

	#region Constructor

	public MomentumScrollBehaviour(ScrollItemController scrollItemController)
	{
		m_ScrollItemController = scrollItemController;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Moves the content for this frame: towards the target, or gliding and slowing down after a flick.
	/// </summary>
	public virtual void Update()
	{
		if (m_IsDragging)
		{
			return;
		}

		if (m_HasTarget)
		{
			MoveToTarget();
		}
		else if (m_IsScrolling)
		{
			Scroll();
			Deccelerate();

			if (m_CurrentVelocity <= 0.0f)
			{
				m_IsScrolling = false;

				if (m_ScrollItemController.SnapItems)
				{
					m_ScrollItemController.SnapToClosestItem();
				}
			}
		}
		else
		{
			Deccelerate();
		}
	}

	/// <summary>
	/// A finger starts on the scroller; returns whether it may scroll the content.
	/// </summary>
	public virtual bool OnScrollTouchStart(ScrollTouchController scrollTouchCtrl)
	{
		if (!m_IsScrollable)
		{
			return false;
		}

		m_IsDragging		= true;
		m_IsScrolling		= true;
		m_HasTarget			= false;
		m_CurrentVelocity	= 0.0f;
		return true;
	}

	/// <summary>
	/// The finger moved: once it scrolls, the content follows it.
	/// </summary>
	public virtual void OnScrollTouchMove(ScrollTouchController scrollTouchCtrl)
	{
		if (m_IsDragging && m_IsScrollable && scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll)
		{
			m_ScrollItemController.MoveScrollPosition(-scrollTouchCtrl.DeltaPosition);
		}
	}

	/// <summary>
	/// The finger is lifted: a flick keeps the content gliding, otherwise it stops (on the closest item when snapping).
	/// </summary>
	public virtual void OnScrollTouchEnd(ScrollTouchController scrollTouchCtrl)
	{
		if (!m_IsDragging)
		{
			return;
		}
		m_IsDragging = false;

		float velocity = -scrollTouchCtrl.Velocity;
		if (m_IsScrollable && scrollTouchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll
			&& Mathf.Abs(velocity) > m_MinFlickVelocity)
		{
			m_Direction			= Mathf.Sign(velocity);
			m_CurrentVelocity	= Mathf.Min(Mathf.Abs(velocity), m_MaxVelocity);
			m_IsScrolling		= true;
		}
		else
		{
			m_CurrentVelocity	= 0.0f;
			m_IsScrolling		= false;

			if (m_ScrollItemController.SnapItems)
			{
				m_ScrollItemController.SnapToClosestItem();
			}
		}
	}

	/// <summary>
	/// Travels to a scroll position at the given speed.
	/// </summary>
	public virtual void ScrollToPosition(float targetPosition, float velocity)
	{
		m_IsDragging		= false;
		m_TargetPosition	= targetPosition;
		m_CurrentVelocity	= Mathf.Abs(velocity);

		float remaining = m_TargetPosition - m_ScrollItemController.ScrollPosition;
		if (Mathf.Approximately(remaining, 0.0f) || m_CurrentVelocity <= 0.0f)
		{
			m_ScrollItemController.SetScrollPosition(m_TargetPosition);
			StopScrolling();
			return;
		}

		m_Direction		= Mathf.Sign(remaining);
		m_HasTarget		= true;
		m_IsScrolling	= true;
	}

	/// <summary>
	/// Stops every movement at once.
	/// </summary>
	public virtual void StopScrolling()
	{
		m_HasTarget			= false;
		m_IsScrolling		= false;
		m_IsDragging		= false;
		m_CurrentVelocity	= 0.0f;
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// Slows the current velocity down for this frame.
	/// </summary>
	protected virtual void Deccelerate()
	{
		m_CurrentVelocity = Mathf.Max(0.0f, m_CurrentVelocity - m_Decceleration * Time.deltaTime);
	}

	/// <summary>
	/// Moves the content by the current velocity for this frame.
	/// </summary>
	protected void Scroll()
	{
		m_ScrollItemController.MoveScrollPosition(m_Direction * m_CurrentVelocity * Time.deltaTime);
	}

	#endregion

	#region Private Methods

	private void MoveToTarget()
	{
		float remaining	= m_TargetPosition - m_ScrollItemController.ScrollPosition;
		float step		= m_CurrentVelocity * Time.deltaTime;

		if (Mathf.Abs(remaining) <= step || m_CurrentVelocity <= 0.0f)
		{
			m_ScrollItemController.SetScrollPosition(m_TargetPosition);
			StopScrolling();
		}
		else
		{
			m_Direction = Mathf.Sign(remaining);
			m_ScrollItemController.MoveScrollPosition(m_Direction * step);
		}
	}

	#endregion
}
