using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The record TouchManager keeps for every registered touch component: the delegate that receives
/// the fingers, its priority and how it shares touches with the other handlers.
/// </summary>
public class TouchHandler
{
	/// <summary>
	/// Dispatch order of the handlers: a touch is offered to the highest priority first.
	/// </summary>
	public enum Priority
	{
		Lowest,
		Low,
		Medium,
		High,
		Interface1,
		Interface2,
		Interface3,
		Interface4,
		Interface5,
		Highest
	}

	#region Member variables

	/// <summary>The receiver of the fingers this handler claims.</summary>
	public ITouchHandler			m_delegate					= null;

	/// <summary>The dispatch priority; read by TouchManager on every new touch, so it can change at any time.</summary>
	public Priority					priority					= Priority.Lowest;

	/// <summary>When a touch is claimed, handlers of lower priority do not get it.</summary>
	public bool						m_swallowsTouches			= true;

	/// <summary>Whether more than one finger can be claimed at the same time.</summary>
	public bool						m_HandleMultipleTouch		= false;

	/// <summary>With m_HandleMultipleTouch, a new finger cancels the fingers claimed before it.</summary>
	public bool						m_CancelPreviousTouches		= false;

	/// <summary>A disabled handler is not offered new touches.</summary>
	public bool						m_IsEnabled					= true;

	/// <summary>The finger ids this handler follows until they end or are cancelled.</summary>
	public List<int>				m_claimedTouches			= new List<int>();

	internal bool					m_IsRegistered				= false;
	internal int					m_RegistrationOrder			= 0;

	#endregion

	#region Properties

	/// <summary>
	/// The GameObject whose colliders define where this handler can be touched.
	/// </summary>
	internal GameObject Owner
	{
		get { return m_delegate != null ? m_delegate.Owner : null; }
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Cancel the touches currently claimed by this handler: the delegate gets a FingerCancel for each
	/// and the fingers are not followed anymore.
	/// </summary>
	public void CancelAllTouches()
	{
		if (m_claimedTouches.Count == 0)
		{
			return;
		}

		List<int> fingers = new List<int>(m_claimedTouches);
		m_claimedTouches.Clear();

		for (int i = 0; i < fingers.Count; i++)
		{
			CancelTouch(fingers[i]);
		}
	}

	#endregion

	#region Internal Methods

	/// <summary>
	/// Sends a FingerCancel for the given finger, with its last known position.
	/// </summary>
	internal void CancelTouch(int fingerId)
	{
		m_claimedTouches.Remove(fingerId);

		TouchEvent evt;
		if (!TouchManager.IsInstanceNull)
		{
			evt = TouchManager.Instance.GetLastTouchEvent(fingerId);
		}
		else
		{
			evt = new TouchEvent();
			evt.fingerId = fingerId;
		}
		evt.phase = TouchPhase.Canceled;

		if (m_delegate != null)
		{
			m_delegate.FingerCancel(evt);
		}
	}

	#endregion
}
