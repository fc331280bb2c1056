using UnityEngine;

/// <summary>
/// Base of the touch components (TouchableComponent, ButtonComponent): holds the TouchHandler of an owner
/// (a Component or a GameObject) and registers it with the TouchManager.
/// </summary>
public class BaseTouchComponent
{
	#region Member variables

	protected object			m_Owner			= null;
	protected TouchHandler		m_TouchHandler	= null;

	#endregion

	#region Properties

	/// <summary>
	/// The GameObject the touches are hit-tested against (ITouchHandler.Owner).
	/// </summary>
	public GameObject Owner
	{
		get
		{
			Component component = m_Owner as Component;
			if (component != null)
			{
				return component.gameObject;
			}
			return m_Owner as GameObject;
		}
	}

	/// <summary>
	/// The object this component was created for.
	/// </summary>
	internal object OwnerObject
	{
		get { return m_Owner; }
	}

	#endregion

	#region Constructor

	public BaseTouchComponent(object owner)
	{
		m_Owner							= owner;
		m_TouchHandler					= new TouchHandler();
		m_TouchHandler.m_delegate		= this as ITouchHandler;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Registers the handler with the TouchManager so it receives the touches on its owner.
	/// </summary>
	public void RegisterTouchComponent(TouchHandler.Priority priority)
	{
		m_TouchHandler.priority = priority;
		TouchManager.Instance.RegisterHandler(m_TouchHandler);
	}

	/// <summary>
	/// Stops the touches: claimed fingers are dropped and no new touch is dispatched to this component.
	/// </summary>
	public void UnregisterTouchComponent()
	{
		m_TouchHandler.m_claimedTouches.Clear();

		if (!TouchManager.IsInstanceNull)
		{
			TouchManager.Instance.UnregisterHandler(m_TouchHandler);
		}
	}

	public TouchHandler getTouchHandler()
	{
		return m_TouchHandler;
	}

	#endregion
}
