/*
 * Moves a target transform up and down with touch drags, and keeps it gliding with decaying speed
 * after a fast release. Drag callbacks move the target directly, while Update applies momentum on
 * each unpaused frame. Both paths go through MoveObject, which shortens any step that would push
 * the top anchor below the top limit or the bottom anchor above the bottom limit. Initialize must
 * run first to place the anchors, size the collider and record the position that ScrollToTop
 * tweens back to.
 */
using UnityEngine;
using System.Collections;
using System;
using TelraTia.Voiceovers;
using TelraTia.Extensions;

public class CreativityLabScrollController : MonoBehaviour, ITouchable
{
	private enum eScrollState
	{
		STATIC,
		TOUCH_MOVE,
		MOMENTUM_MOVE
	}

	[SerializeField]
	private BoxCollider m_BoxCollider;

	[SerializeField]
	[Header("Touch")]
	private TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;

	[Header("Anchors")]
	[SerializeField]
	private Transform m_TopAnchor;

	[SerializeField]
	private Transform m_BottomAnchor;

	[SerializeField]
	private Transform m_TopLimit;

	[SerializeField]
	private Transform m_BottomLimit;

	[Header("Target")]
	[SerializeField]
	private Transform m_ScrollTarget;

	private const float AUTO_SCROLL_DISTANCE = 240f;

	[Header("Speed")]
	[SerializeField]
	private float m_AutoScrollSpeed = 500f;

	[SerializeField]
	private float m_MaxSpeed = 5000f;

	[SerializeField]
	private float m_MinSpeed = 300f;

	[SerializeField]
	private float m_Deceleration = 5000f;

	/// <summary>
	/// Measured in world units along y from where the touch began, not from the last move.
	/// </summary>
	[SerializeField]
	private float m_MinDistanceToCancelTouches = 10f;

	private Action m_OnScrollReachedTouchCancel;

	private Action m_OnScrollTouchEnd;

	private TouchableComponent m_TouchComponent;

	private Vector3 m_CurrentTouchPosition = Vector3.zero;

	private Vector3 m_StartTouchPosition = Vector3.zero;

	private Vector3 m_LastPosition = Vector3.zero;

	private Vector3 m_ScrollAddition = Vector3.zero;

	private float m_PreviousScrollTime;

	private bool m_ScrollingUp;

	private float m_CurrentSpeed;

	private eScrollState m_ScrollState;

	private bool m_CanScroll = true;

	private bool m_HasCancelledTouches;

	private Vector3 m_TopPosition;

	public Transform ScrollTarget
	{
		get
		{
			return m_ScrollTarget;
		}
	}

	private void Awake()
	{
		RegisterTouchComponent();
	}

	private void Update()
	{
		if (!PauseManager.Instance.IsPaused && m_ScrollState != eScrollState.STATIC)
		{
			MomentumScroll();
		}
	}

	private void OnDestroy()
	{
		UnregisterTouchComponent();
	}

	/// <summary>
	/// Pushing by -10000 lets MoveObject clamp the target so the top anchor sits exactly on the top
	/// limit, and that local position is saved as the ScrollToTop destination. The following 240
	/// step is clamped as well, against the bottom limit.
	/// </summary>
	public void Initialize(Vector3 topPosition, Vector3 bottomPosition, Vector3 center, float width, Action onScrollReachedTouchCancel, Action onScrollTouchEnd)
	{
		m_TopAnchor.position = topPosition;
		m_BottomAnchor.position = bottomPosition;
		m_BoxCollider.center = center;
		Vector3 size = m_BoxCollider.size;
		size.x = width;
		m_BoxCollider.size = size;
		m_OnScrollReachedTouchCancel = onScrollReachedTouchCancel;
		m_OnScrollTouchEnd = onScrollTouchEnd;
		m_HasCancelledTouches = false;
		m_CanScroll = true;
		iTween.Stop(m_ScrollTarget.gameObject);
		MoveObject(-10000f);
		m_TopPosition = m_ScrollTarget.localPosition;
		MoveObject(240f);
	}

	public void StopScrolling()
	{
		m_CanScroll = false;
		iTween.Stop(m_ScrollTarget.gameObject);
	}

	public void ResumeScrolling()
	{
		m_CanScroll = true;
	}

	/// <summary>
	/// Both checks test the unclamped amount, so if both trip, the bottom correction overwrites the
	/// top one. Hitting either limit sets STATIC, which ends momentum at the edge. For example,
	/// with the top anchor at y 100, the top limit at 50 and an amount of -80, the step becomes
	/// -50.
	/// </summary>
	private void MoveObject(float amount)
	{
		m_ScrollAddition = Vector3.zero;
		m_ScrollAddition.y = amount;
		if (m_TopAnchor.position.y + amount < m_TopLimit.position.y)
		{
			m_ScrollAddition.y = m_TopLimit.position.y - m_TopAnchor.position.y;
			m_ScrollState = eScrollState.STATIC;
		}
		if (m_BottomAnchor.position.y + amount > m_BottomLimit.position.y)
		{
			m_ScrollAddition.y = m_BottomLimit.position.y - m_BottomAnchor.position.y;
			m_ScrollState = eScrollState.STATIC;
		}
		m_ScrollTarget.position += m_ScrollAddition;
	}

	private void MomentumScroll()
	{
		m_ScrollAddition.y = m_CurrentSpeed * Time.deltaTime;
		MoveObject(m_ScrollingUp ? (m_CurrentSpeed * Time.deltaTime) : (0f - (m_CurrentSpeed * Time.deltaTime)));
		// With a speed of 1000 and a deceleration of 5000, momentum lasts 0.2 s and covers about
		// 100 units.
		m_CurrentSpeed -= m_Deceleration * Time.deltaTime;
		if (m_CurrentSpeed < 0f)
		{
			m_ScrollState = eScrollState.STATIC;
		}
	}

	public void ScrollToTop()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("position", m_TopPosition);
		hashtable.Add("speed", m_AutoScrollSpeed);
		hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);
		hashtable.Add("islocal", true);
		iTween.MoveTo(m_ScrollTarget.gameObject, hashtable);
	}

	private void RegisterTouchComponent()
	{
		m_TouchComponent = new TouchableComponent(this, true);
		m_TouchComponent.RegisterTouchComponent(m_TouchPriority);
		// Touches are not swallowed, so lower-priority handlers still receive them.
		m_TouchComponent.getTouchHandler().m_swallowsTouches = false;
		m_TouchComponent.getTouchHandler().m_HandleMultipleTouch = true;
		m_TouchComponent.getTouchHandler().m_CancelPreviousTouches = true;
	}

	private void UnregisterTouchComponent()
	{
		if (m_TouchComponent != null)
		{
			m_TouchComponent.UnregisterTouchComponent();
			m_TouchComponent = null;
		}
	}

	/// <summary>
	/// Stops any ScrollToTop tween and zeroes the speed, so the momentum step Update runs in
	/// TOUCH_MOVE moves nothing.
	/// </summary>
	public bool OnTouchBegan(TouchEvent evt)
	{
		iTween.Stop(m_ScrollTarget.gameObject);
		m_ScrollState = eScrollState.TOUCH_MOVE;
		m_CurrentTouchPosition = CameraManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0f));
		m_StartTouchPosition = m_CurrentTouchPosition;
		m_LastPosition = m_CurrentTouchPosition;
		m_PreviousScrollTime = Time.time;
		m_CurrentSpeed = 0f;
		return true;
	}

	public void OnTouchMoved(TouchEvent evt)
	{
		if (!m_CanScroll)
		{
			return;
		}
		m_CurrentTouchPosition = CameraManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0f));
		float num = m_CurrentTouchPosition.y - m_LastPosition.y;
		m_LastPosition = m_CurrentTouchPosition;
		m_PreviousScrollTime = Time.time;
		MoveObject(num);
		// Fires the cancel callback once per touch after the drag passes the threshold.
		// OnTouchEnded resets the flag for the next touch.
		if (!m_HasCancelledTouches && m_OnScrollReachedTouchCancel != null && Mathf.Abs((m_CurrentTouchPosition - m_StartTouchPosition).y) > m_MinDistanceToCancelTouches)
		{
			m_HasCancelledTouches = true;
			m_OnScrollReachedTouchCancel();
		}
	}

	public void OnTouchEnded(TouchEvent evt)
	{
		m_CurrentTouchPosition = CameraManager.Instance.GUICamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0f));
		// Release speed comes only from the last segment: the y change since the last move divided
		// by the time since that move. For example, 30 units over 0.02 s gives 1500, which is
		// above the 300 minimum, so momentum starts at 1500 after clamping to the 5000 maximum.
		float num = Time.time - m_PreviousScrollTime;
		float num2 = m_CurrentTouchPosition.y - m_LastPosition.y;
		float num3 = num2 / num;
		m_HasCancelledTouches = false;
		if (Mathf.Abs(num3) > m_MinSpeed)
		{
			if (num3 > 0f)
			{
				m_ScrollingUp = true;
			}
			else
			{
				m_ScrollingUp = false;
			}
			m_ScrollState = eScrollState.MOMENTUM_MOVE;
			m_CurrentSpeed = Mathf.Clamp(Mathf.Abs(num3), 0f, m_MaxSpeed);
		}
		else
		{
			m_ScrollState = eScrollState.STATIC;
		}
		// Called on every release, whether or not momentum started.
		if (m_OnScrollTouchEnd != null)
		{
			m_OnScrollTouchEnd();
		}
	}
}
