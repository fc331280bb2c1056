using UnityEngine;

/// <summary>
/// Blocks the touches while its GameObject is active: it takes and swallows every touch on its colliders
/// (the whole screen when it has none) before the handlers of lower priority get them.
/// </summary>
public class TouchBlocker : MonoBehaviour, ITouchable
{
	#region Member variables

	[SerializeField]
	protected TouchHandler.Priority		m_TouchPriority		= TouchHandler.Priority.Highest;

	private TouchableComponent			m_TouchComponent	= null;

	#endregion

	#region Unity API

	protected virtual void OnEnable()
	{
		if (m_TouchComponent == null)
		{
			m_TouchComponent = new TouchableComponent(this, true);
			m_TouchComponent.RegisterTouchComponent(m_TouchPriority);
			m_TouchComponent.getTouchHandler().m_swallowsTouches = true;
			m_TouchComponent.getTouchHandler().m_HandleMultipleTouch = true;
			m_TouchComponent.getTouchHandler().m_CancelPreviousTouches = false;
		}
	}

	protected virtual void OnDisable()
	{
		if (m_TouchComponent != null)
		{
			m_TouchComponent.UnregisterTouchComponent();
			m_TouchComponent = null;
		}
	}

	#endregion

	#region ITouchable

	public bool OnTouchBegan(TouchEvent evt)
	{
		return true;
	}

	public void OnTouchMoved(TouchEvent evt)
	{
	}

	public void OnTouchEnded(TouchEvent evt)
	{
	}

	#endregion
}
