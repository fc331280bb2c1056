using UnityEngine;

/// <summary>
/// Turns the fingers on a button's colliders into IButton calls: down when a finger lands,
/// up and fire when it is lifted on the button, cancel when it is lifted elsewhere, moves farther
/// than the cancel threshold or is cancelled.
/// </summary>
public class ButtonComponent : BaseTouchComponent, ITouchHandler
{
	public enum ButtonState
	{
		ButtonIdle,
		ButtonDown,
		ButtonUp,
		ButtonFire,
		ButtonCancel
	}

	#region Member variables

	/// <summary>The last state the button went through (the button puts it back to idle once notified).</summary>
	public ButtonState		m_ButtonState		= ButtonState.ButtonIdle;

	/// <summary>Screen distance from the press point past which the press is cancelled (0: never).</summary>
	public float			m_CancelThreshold	= 0.0f;

	protected IButton		m_Button			= null;
	protected int			m_FingerId			= -1;
	protected Vector2		m_StartPosition		= Vector2.zero;

	#endregion

	#region Constructor

	public ButtonComponent(IButton button) : base(button)
	{
		m_Button					= button;
		m_TouchHandler.m_delegate	= this;
	}

	#endregion

	#region ITouchHandler

	public bool FingerBegin(TouchEvent evt)
	{
		// One finger presses a button at a time
		if (m_FingerId >= 0 && m_TouchHandler.m_claimedTouches.Contains(m_FingerId))
		{
			return false;
		}

		m_FingerId = -1;

		if (m_Button != null && m_Button.OnButtonDown())
		{
			m_FingerId		= evt.fingerId;
			m_StartPosition	= evt.position;
			return true;
		}

		return false;
	}

	public void FingerMove(TouchEvent evt)
	{
		if (evt.fingerId != m_FingerId)
		{
			return;
		}

		if (m_CancelThreshold > 0.0f && Vector2.Distance(evt.position, m_StartPosition) > m_CancelThreshold)
		{
			m_TouchHandler.m_claimedTouches.Remove(evt.fingerId);
			m_FingerId = -1;
			m_Button.OnButtonCancel();
		}
	}

	public void FingerEnd(TouchEvent evt)
	{
		if (evt.fingerId != m_FingerId)
		{
			return;
		}

		m_FingerId = -1;

		if (IsOnButton(evt.position))
		{
			m_Button.OnButtonUp();
			m_Button.OnButtonFire();
		}
		else
		{
			m_Button.OnButtonCancel();
		}
	}

	public void FingerCancel(TouchEvent evt)
	{
		if (evt.fingerId != m_FingerId)
		{
			return;
		}

		m_FingerId = -1;
		m_Button.OnButtonCancel();
	}

	#endregion

	#region Private Methods

	private bool IsOnButton(Vector2 screenPosition)
	{
		return TouchManager.IsInstanceNull || TouchManager.Instance.HitTest(m_TouchHandler, screenPosition);
	}

	#endregion
}
