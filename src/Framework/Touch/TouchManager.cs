using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads the fingers every frame (the mouse stands for one finger when there are no touches) and dispatches
/// them to the registered TouchHandlers: a new touch is offered, highest priority first, to the handlers whose
/// owner's colliders are under the finger; the handlers that claim it then get its moves, its end or its cancel.
/// </summary>
public class TouchManager : SingletonComponent<TouchManager>
{
	#region Constants

	private const int MOUSE_FINGER_ID = 0;

	#endregion

	#region Member variables

	[SerializeField]
	protected int						m_MaxTouchesCount		= 5;

	protected bool						m_IsHandlingTouches		= true;
	protected List<TouchHandler>		m_Handlers				= new List<TouchHandler>();

	private int							m_RegistrationCounter	= 0;
	private List<TouchHandler>			m_DispatchList			= new List<TouchHandler>();
	private Dictionary<int, TouchEvent>	m_LastTouchEvents		= new Dictionary<int, TouchEvent>();

	// Mouse as a single touch
	private bool						m_IsMouseTouching		= false;
	private Vector2						m_LastMousePosition		= Vector2.zero;

	// Hit test of the touch being dispatched
	private bool						m_HitCacheValid			= false;
	private Vector2						m_HitCachePosition		= Vector2.zero;
	private HashSet<Collider2D>			m_HitColliders			= new HashSet<Collider2D>();
	private List<Vector3>				m_HitWorldPoints		= new List<Vector3>();
	private List<int>					m_HitCullingMasks		= new List<int>();

	#endregion

	#region Properties

	/// <summary>
	/// The number of fingers followed at the same time; finger ids go from 0 to MaxTouchesCount - 1.
	/// </summary>
	public int MaxTouchesCount
	{
		get { return m_MaxTouchesCount; }
	}

	/// <summary>
	/// Switches the touch input on or off; switching it off cancels the touches in progress.
	/// </summary>
	public bool IsHandlingTouches
	{
		get { return m_IsHandlingTouches; }
		set
		{
			if (m_IsHandlingTouches && !value)
			{
				CancelAllTouches();
			}
			m_IsHandlingTouches = value;
		}
	}

	#endregion

	#region SingletonComponent

	protected override void Initialize()
	{
		base.Initialize();
	}

	public override void Clear()
	{
		base.Clear();
	}

	#endregion

	#region Unity API

	private void Update()
	{
		if (!m_IsHandlingTouches)
		{
			m_IsMouseTouching = false;
			return;
		}

		int touchCount = Input.touchCount;
		if (touchCount > 0)
		{
			if (m_IsMouseTouching)
			{
				// Real touches take over from the mouse
				m_IsMouseTouching = false;
				TouchEvent mouseEvt = GetLastTouchEvent(MOUSE_FINGER_ID);
				mouseEvt.phase = TouchPhase.Canceled;
				ProcessTouch(mouseEvt);
			}

			for (int i = 0; i < touchCount; i++)
			{
				ProcessTouch(ToTouchEvent(Input.GetTouch(i)));
			}
		}
		else
		{
			ProcessMouse();
		}
	}

	private void OnDisable()
	{
		m_IsMouseTouching = false;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Cancels every touch in progress: each handler gets a FingerCancel for the fingers it claimed.
	/// </summary>
	public void CancelAllTouches()
	{
		List<TouchHandler> handlers = new List<TouchHandler>(m_Handlers);
		for (int i = 0; i < handlers.Count; i++)
		{
			handlers[i].CancelAllTouches();
		}
	}

	#endregion

	#region Registration

	internal void RegisterHandler(TouchHandler handler)
	{
		if (handler == null || m_Handlers.Contains(handler))
		{
			return;
		}

		handler.m_IsRegistered		= true;
		handler.m_RegistrationOrder	= ++m_RegistrationCounter;
		m_Handlers.Add(handler);
	}

	internal void UnregisterHandler(TouchHandler handler)
	{
		if (handler == null)
		{
			return;
		}

		handler.m_IsRegistered = false;
		m_Handlers.Remove(handler);
	}

	#endregion

	#region Touch queries

	/// <summary>
	/// The last event seen for a finger (its position when it is cancelled).
	/// </summary>
	internal TouchEvent GetLastTouchEvent(int fingerId)
	{
		TouchEvent evt;
		if (!m_LastTouchEvents.TryGetValue(fingerId, out evt))
		{
			evt = new TouchEvent();
			evt.fingerId = fingerId;
		}
		return evt;
	}

	/// <summary>
	/// Whether a screen position is on the handler's owner: on one of its enabled colliders, seen through
	/// the main camera or another active camera that renders the collider's layer (a map object is not
	/// touched through the GUI camera). An owner without colliders covers the whole screen.
	/// </summary>
	internal bool HitTest(TouchHandler handler, Vector2 screenPosition)
	{
		GameObject owner = handler.Owner;
		if (owner == null)
		{
			return false;
		}

		Collider2D[] colliders2D = GetColliders2D(handler, owner);
		Collider[] colliders3D = owner.GetComponents<Collider>();

		if (colliders2D.Length == 0 && colliders3D.Length == 0)
		{
			return true;
		}

		ComputeHits(screenPosition);

		for (int i = 0; i < colliders2D.Length; i++)
		{
			if (colliders2D[i] != null && colliders2D[i].enabled && m_HitColliders.Contains(colliders2D[i]))
			{
				return true;
			}
		}

		for (int i = 0; i < colliders3D.Length; i++)
		{
			Collider collider = colliders3D[i];
			if (collider == null || !collider.enabled)
			{
				continue;
			}

			Bounds bounds = collider.bounds;
			for (int j = 0; j < m_HitWorldPoints.Count; j++)
			{
				Vector3 point = m_HitWorldPoints[j];
				if ((m_HitCullingMasks[j] & (1 << collider.gameObject.layer)) != 0 && point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y)
				{
					return true;
				}
			}
		}

		return false;
	}

	#endregion

	#region Dispatch

	private void ProcessMouse()
	{
		Vector3 mousePosition = Input.mousePosition;
		Vector2 position = new Vector2(mousePosition.x, mousePosition.y);

		if (Input.GetMouseButtonDown(0))
		{
			if (m_IsMouseTouching)
			{
				ProcessTouch(MouseEvent(position, TouchPhase.Ended));
			}
			m_IsMouseTouching	= true;
			m_LastMousePosition	= position;
			ProcessTouch(MouseEvent(position, TouchPhase.Began));
		}
		else if (m_IsMouseTouching && Input.GetMouseButton(0))
		{
			ProcessTouch(MouseEvent(position, position != m_LastMousePosition ? TouchPhase.Moved : TouchPhase.Stationary));
		}

		if (m_IsMouseTouching && (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0)))
		{
			ProcessTouch(MouseEvent(position, TouchPhase.Ended));
			m_IsMouseTouching = false;
		}

		m_LastMousePosition = position;
	}

	private TouchEvent MouseEvent(Vector2 position, TouchPhase phase)
	{
		TouchEvent evt		= new TouchEvent();
		evt.fingerId		= MOUSE_FINGER_ID;
		evt.position		= position;
		evt.deltaPosition	= phase == TouchPhase.Began ? Vector2.zero : position - m_LastMousePosition;
		evt.deltaTime		= Time.deltaTime;
		evt.tapCount		= 1;
		evt.phase			= phase;
		return evt;
	}

	private static TouchEvent ToTouchEvent(Touch touch)
	{
		TouchEvent evt		= new TouchEvent();
		evt.fingerId		= touch.fingerId;
		evt.position		= touch.position;
		evt.deltaPosition	= touch.deltaPosition;
		evt.deltaTime		= touch.deltaTime;
		evt.tapCount		= touch.tapCount;
		evt.phase			= touch.phase;
		return evt;
	}

	private void ProcessTouch(TouchEvent evt)
	{
		if (evt.fingerId < 0 || evt.fingerId >= m_MaxTouchesCount)
		{
			return;
		}

		m_HitCacheValid = false;

		switch (evt.phase)
		{
			case TouchPhase.Began:
				CancelFinger(evt.fingerId);
				m_LastTouchEvents[evt.fingerId] = evt;
				DispatchBegan(evt);
				break;

			case TouchPhase.Moved:
				m_LastTouchEvents[evt.fingerId] = evt;
				DispatchMoved(evt);
				break;

			case TouchPhase.Stationary:
				m_LastTouchEvents[evt.fingerId] = evt;
				break;

			case TouchPhase.Ended:
				m_LastTouchEvents[evt.fingerId] = evt;
				DispatchEnded(evt, false);
				m_LastTouchEvents.Remove(evt.fingerId);
				break;

			case TouchPhase.Canceled:
				m_LastTouchEvents[evt.fingerId] = evt;
				DispatchEnded(evt, true);
				m_LastTouchEvents.Remove(evt.fingerId);
				break;
		}
	}

	/// <summary>
	/// A finger that begins again was lost on the way: the handlers still following it get a cancel.
	/// </summary>
	private void CancelFinger(int fingerId)
	{
		List<TouchHandler> handlers = new List<TouchHandler>(m_Handlers);
		for (int i = 0; i < handlers.Count; i++)
		{
			if (handlers[i].m_claimedTouches.Contains(fingerId))
			{
				handlers[i].CancelTouch(fingerId);
			}
		}
	}

	private void DispatchBegan(TouchEvent evt)
	{
		BuildDispatchList();

		for (int i = 0; i < m_DispatchList.Count; i++)
		{
			TouchHandler handler = m_DispatchList[i];

			if (!handler.m_IsRegistered || !handler.m_IsEnabled || handler.m_delegate == null)
			{
				continue;
			}

			GameObject owner = handler.Owner;
			if (owner == null || !owner.activeInHierarchy || !HitTest(handler, evt.position))
			{
				continue;
			}

			if (handler.m_claimedTouches.Count > 0)
			{
				if (!handler.m_HandleMultipleTouch)
				{
					continue;
				}

				if (handler.m_CancelPreviousTouches)
				{
					handler.CancelAllTouches();
				}
			}

			if (handler.m_delegate.FingerBegin(evt))
			{
				if (handler.m_IsRegistered && !handler.m_claimedTouches.Contains(evt.fingerId))
				{
					handler.m_claimedTouches.Add(evt.fingerId);
				}

				if (handler.m_swallowsTouches)
				{
					break;
				}
			}
		}

		m_DispatchList.Clear();
	}

	private void DispatchMoved(TouchEvent evt)
	{
		BuildDispatchList();

		for (int i = 0; i < m_DispatchList.Count; i++)
		{
			TouchHandler handler = m_DispatchList[i];

			if (handler.m_IsRegistered && handler.m_delegate != null && handler.m_claimedTouches.Contains(evt.fingerId))
			{
				handler.m_delegate.FingerMove(evt);
			}
		}

		m_DispatchList.Clear();
	}

	private void DispatchEnded(TouchEvent evt, bool isCancelled)
	{
		BuildDispatchList();

		for (int i = 0; i < m_DispatchList.Count; i++)
		{
			TouchHandler handler = m_DispatchList[i];

			if (!handler.m_claimedTouches.Remove(evt.fingerId))
			{
				continue;
			}

			if (handler.m_IsRegistered && handler.m_delegate != null)
			{
				if (isCancelled)
				{
					handler.m_delegate.FingerCancel(evt);
				}
				else
				{
					handler.m_delegate.FingerEnd(evt);
				}
			}
		}

		m_DispatchList.Clear();
	}

	/// <summary>
	/// Snapshot of the registered handlers in dispatch order: priority, then the owner nearest the camera,
	/// then the most recently registered.
	/// </summary>
	private void BuildDispatchList()
	{
		m_DispatchList.Clear();

		for (int i = m_Handlers.Count - 1; i >= 0; i--)
		{
			// Drop the handlers whose owner was destroyed without unregistering
			if (m_Handlers[i].Owner == null)
			{
				m_Handlers[i].m_IsRegistered = false;
				m_Handlers[i].m_claimedTouches.Clear();
				m_Handlers.RemoveAt(i);
			}
		}

		m_DispatchList.AddRange(m_Handlers);
		m_DispatchList.Sort(CompareHandlers);
	}

	private static int CompareHandlers(TouchHandler a, TouchHandler b)
	{
		int result = ((int)b.priority).CompareTo((int)a.priority);
		if (result != 0)
		{
			return result;
		}

		result = a.Owner.transform.position.z.CompareTo(b.Owner.transform.position.z);
		if (result != 0)
		{
			return result;
		}

		return b.m_RegistrationOrder.CompareTo(a.m_RegistrationOrder);
	}

	#endregion

	#region Hit testing

	private Collider2D[] GetColliders2D(TouchHandler handler, GameObject owner)
	{
		Collider2D[] colliders = owner.GetComponents<Collider2D>();

		if (colliders.Length == 0)
		{
			// A touchable item may keep its collider on a child
			BaseTouchComponent component = handler.m_delegate as BaseTouchComponent;
			TouchableItem item = component != null ? component.OwnerObject as TouchableItem : null;
			if (item != null && item.Collider != null)
			{
				colliders = new Collider2D[] { item.Collider };
			}
		}

		return colliders;
	}

	/// <summary>
	/// The colliders under a screen position, seen through the main camera and every other active camera;
	/// each camera sees only the layers it renders (its culling mask).
	/// </summary>
	private void ComputeHits(Vector2 screenPosition)
	{
		if (m_HitCacheValid && m_HitCachePosition == screenPosition)
		{
			return;
		}

		m_HitCacheValid		= true;
		m_HitCachePosition	= screenPosition;
		m_HitColliders.Clear();
		m_HitWorldPoints.Clear();
		m_HitCullingMasks.Clear();

		List<Camera> cameras = new List<Camera>();
		Camera mainCamera = Camera.main;
		if (mainCamera != null)
		{
			cameras.Add(mainCamera);
		}

		Camera[] allCameras = Object.FindObjectsOfType<Camera>();
		for (int i = 0; i < allCameras.Length; i++)
		{
			Camera camera = allCameras[i];
			if (camera != null && camera != mainCamera && camera.enabled && camera.gameObject.activeInHierarchy)
			{
				cameras.Add(camera);
			}
		}

		Vector3 screenPoint = new Vector3(screenPosition.x, screenPosition.y, 0.0f);
		for (int i = 0; i < cameras.Count; i++)
		{
			Vector3 worldPoint = cameras[i].ScreenToWorldPoint(screenPoint);
			m_HitWorldPoints.Add(worldPoint);
			m_HitCullingMasks.Add(cameras[i].cullingMask);

			Collider2D[] hits = Physics2D.OverlapPointAll(new Vector2(worldPoint.x, worldPoint.y), cameras[i].cullingMask);
			if (hits == null)
			{
				continue;
			}

			for (int j = 0; j < hits.Length; j++)
			{
				if (hits[j] != null)
				{
					m_HitColliders.Add(hits[j]);
				}
			}
		}
	}

	#endregion
}
