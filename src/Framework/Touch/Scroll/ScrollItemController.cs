using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A horizontal scroller of ScrollDataItems: the items are laid out along x from the center point, one
/// spacing apart (wrapping around when looping), the finger drags and flicks them through a ScrollTouchController,
/// and the scroll behaviour moves them, snapping the closest item to the center when SnapItems is set.
/// </summary>
public class ScrollItemController : MonoBehaviour, ITouchable
{
	#region Unity Inspector Variables

	[Header("Items")]
	[SerializeField]
	protected ScrollData					m_ScrollData				= new ScrollData();

	[SerializeField]
	protected Transform						m_CenterPoint				= null;

	[Tooltip("Distance between two items; taken from the first two items when 0.")]
	[SerializeField]
	protected float							m_ItemSpacing				= 0.0f;

	[SerializeField]
	protected bool							m_IsLooping					= true;

	[Header("Scrolling")]
	[SerializeField]
	protected bool							m_SnapItems					= true;

	[SerializeField]
	protected float							m_ScrollVelocity			= 1500.0f;

	[Tooltip("Class of the scroll behaviour: MomentumScrollBehaviour or a subclass of it.")]
	[SerializeField]
	protected string						m_ScrollBehaviourType		= "MomentumScrollBehaviour";

	[Header("Touch")]
	[SerializeField]
	protected TouchHandler.Priority			m_TouchPriority				= TouchHandler.Priority.Medium;

	[SerializeField]
	protected Camera						m_Camera					= null;

	#endregion

	#region Member variables

	protected MomentumScrollBehaviour		m_ScrollBehaviour			= null;
	protected ScrollTouchController			m_TouchController			= null;
	protected TouchableComponent			m_TouchComponent			= null;
	protected float							m_ScrollPosition			= 0.0f;

	private bool							m_IsInitialized				= false;
	private bool							m_HasCancelledButtons		= false;

	#endregion

	#region Properties

	public ScrollData ScrollData
	{
		get
		{
			Initialize();
			return m_ScrollData;
		}
	}

	public MomentumScrollBehaviour ScrollBehaviour
	{
		get
		{
			Initialize();
			return m_ScrollBehaviour;
		}
	}

	public bool SnapItems
	{
		get { return m_SnapItems; }
		set { m_SnapItems = value; }
	}

	public Transform CenterPoint
	{
		get { return m_CenterPoint != null ? m_CenterPoint : transform; }
	}

	/// <summary>The speed the scroller travels at when it scrolls itself to an item.</summary>
	public float ScrollVelocity
	{
		get { return m_ScrollVelocity; }
	}

	/// <summary>How far the content is scrolled: item i is centered at i times the spacing.</summary>
	public float ScrollPosition
	{
		get { return m_ScrollPosition; }
	}

	#endregion

	#region Unity API

	protected virtual void Awake()
	{
		m_IsInitialized = true;
		InitializeItems();

		m_TouchController = new ScrollTouchController(this);

		m_TouchComponent = new TouchableComponent(this, false);
		m_TouchComponent.RegisterTouchComponent(m_TouchPriority);
		m_TouchComponent.getTouchHandler().m_swallowsTouches = false;
		m_TouchComponent.getTouchHandler().m_HandleMultipleTouch = false;
		m_TouchComponent.getTouchHandler().m_CancelPreviousTouches = false;
	}

	protected virtual void Start()
	{
		Initialize();
		LayoutItems();
	}

	protected virtual void Update()
	{
		Initialize();
		m_ScrollBehaviour.Update();
	}

	protected virtual void OnDestroy()
	{
		if (m_TouchComponent != null)
		{
			m_TouchComponent.UnregisterTouchComponent();
			m_TouchComponent = null;
		}
	}

	#endregion

	#region Scrolling

	/// <summary>
	/// Scrolls at the given velocity until the item at index is centered.
	/// </summary>
	/// <param name="scrollToClosest">When looping, go the shortest way round; otherwise stay on the current lap.</param>
	/// <param name="ignoreCurrentIndex">Scroll even when the item is already the centered one.</param>
	public virtual void ScrollTo(float velocity, int index, bool scrollToClosest = true, bool ignoreCurrentIndex = false)
	{
		Initialize();

		if (index < 0 || index >= ItemCount)
		{
			return;
		}

		float target = GetTargetPosition(index, scrollToClosest);

		if (!ignoreCurrentIndex && index == GetSelectedIndex() && Mathf.Approximately(target, m_ScrollPosition))
		{
			m_ScrollBehaviour.StopScrolling();
			return;
		}

		m_ScrollBehaviour.ScrollToPosition(target, velocity);
	}

	/// <summary>
	/// Centers the item at index at once.
	/// </summary>
	public void SnapToItem(int index)
	{
		Initialize();

		if (index < 0 || index >= ItemCount)
		{
			return;
		}

		m_ScrollBehaviour.StopScrolling();
		SetScrollPosition(GetTargetPosition(index, true));
	}

	/// <summary>
	/// The item nearest to the center point.
	/// </summary>
	public ScrollDataItem GetSelectedComponent()
	{
		Initialize();
		int index = GetSelectedIndex();
		return index >= 0 ? m_ScrollData.ComponentList[index] : null;
	}

	public int GetItemIndexByScrollDataItem(ScrollDataItem item)
	{
		Initialize();
		return m_ScrollData.ComponentList.IndexOf(item);
	}

	public int GetItemIndexByItemId(string itemId)
	{
		Initialize();
		List<ScrollDataItem> items = m_ScrollData.ComponentList;
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] != null && items[i].ItemId == itemId)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Scrolls to the item nearest to the center.
	/// </summary>
	public void SnapToClosestItem()
	{
		ScrollTo(m_ScrollVelocity, GetSelectedIndex(), true, true);
	}

	/// <summary>
	/// Moves the content by an amount of scroll position.
	/// </summary>
	public void MoveScrollPosition(float amount)
	{
		SetScrollPosition(m_ScrollPosition + amount);
	}

	/// <summary>
	/// Sets the scroll position (clamped to the ends when not looping) and lays the items out.
	/// </summary>
	public void SetScrollPosition(float position)
	{
		Initialize();

		if (!m_IsLooping)
		{
			position = Mathf.Clamp(position, 0.0f, Mathf.Max(0, ItemCount - 1) * m_ItemSpacing);
		}

		m_ScrollPosition = position;
		LayoutItems();
	}

	#endregion

	#region Touches

	/// <summary>
	/// A finger went down on the scroller; returns whether it is taken.
	/// </summary>
	public virtual bool OnTouchStart(ScrollTouchController touchCtrl)
	{
		Initialize();
		m_HasCancelledButtons = false;
		return m_ScrollBehaviour.OnScrollTouchStart(touchCtrl);
	}

	/// <summary>
	/// The finger moved; once it scrolls, the buttons it pressed on the items are cancelled.
	/// </summary>
	public virtual void OnTouchMove(ScrollTouchController touchCtrl)
	{
		if (touchCtrl.TouchSubState == ScrollTouchController.TouchSubStates.TouchScroll && !m_HasCancelledButtons)
		{
			m_HasCancelledButtons = true;
			CancelButtonTouches();
		}

		m_ScrollBehaviour.OnScrollTouchMove(touchCtrl);
	}

	public virtual void OnTouchEnd(ScrollTouchController touchCtrl)
	{
		m_ScrollBehaviour.OnScrollTouchEnd(touchCtrl);
	}

	/// <summary>
	/// World position of a screen position, through the scroller's camera (the main camera when none is set).
	/// </summary>
	public Vector3 ScreenToWorldPoint(Vector2 screenPosition)
	{
		Camera camera = m_Camera != null ? m_Camera : Camera.main;
		Vector3 screenPoint = new Vector3(screenPosition.x, screenPosition.y, 0.0f);
		return camera != null ? camera.ScreenToWorldPoint(screenPoint) : screenPoint;
	}

	#endregion

	#region ITouchable

	public bool OnTouchBegan(TouchEvent evt)
	{
		return m_TouchController.OnTouchBegan(evt);
	}

	public void OnTouchMoved(TouchEvent evt)
	{
		m_TouchController.OnTouchMoved(evt);
	}

	public void OnTouchEnded(TouchEvent evt)
	{
		m_TouchController.OnTouchEnded(evt);
	}

	#endregion

	#region Private Methods

	private int ItemCount
	{
		get { return m_ScrollData.ComponentList.Count; }
	}

	/// <summary>
	/// Gathers the items (the children when the list is empty) and creates the scroll behaviour on first use,
	/// so the behaviour class can be set after the component is added.
	/// </summary>
	private void Initialize()
	{
		if (!m_IsInitialized)
		{
			m_IsInitialized = true;
			InitializeItems();
		}

		if (m_ScrollBehaviour == null)
		{
			m_ScrollBehaviour = CreateScrollBehaviour();
		}
	}

	private void InitializeItems()
	{
		if (m_ScrollData == null)
		{
			m_ScrollData = new ScrollData();
		}

		List<ScrollDataItem> items = m_ScrollData.ComponentList;
		items.RemoveAll(item => item == null);
		if (items.Count == 0)
		{
			items.AddRange(GetComponentsInChildren<ScrollDataItem>(true));
		}

		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].m_ToBeDisplayed == null)
			{
				items[i].m_ToBeDisplayed = items[i].gameObject;
			}
		}

		if (m_ItemSpacing <= 0.0f)
		{
			m_ItemSpacing = items.Count > 1 ? Mathf.Abs(items[1].transform.position.x - items[0].transform.position.x) : 0.0f;
			if (m_ItemSpacing <= 0.0f)
			{
				m_ItemSpacing = 1.0f;
			}
		}
	}

	private MomentumScrollBehaviour CreateScrollBehaviour()
	{
		Type behaviourType = string.IsNullOrEmpty(m_ScrollBehaviourType) ? null : Type.GetType(m_ScrollBehaviourType);

		if (behaviourType != null && typeof(MomentumScrollBehaviour).IsAssignableFrom(behaviourType))
		{
			return (MomentumScrollBehaviour)Activator.CreateInstance(behaviourType, new object[] { this });
		}

		if (!string.IsNullOrEmpty(m_ScrollBehaviourType) && m_ScrollBehaviourType != typeof(MomentumScrollBehaviour).Name)
		{
			Debug.LogWarning("ScrollItemController: unknown scroll behaviour " + m_ScrollBehaviourType + " for " + name);
		}
		return new MomentumScrollBehaviour(this);
	}

	/// <summary>
	/// Offset of the item at index from the center point, wrapped around when looping.
	/// </summary>
	private float GetItemOffset(int index)
	{
		float offset = index * m_ItemSpacing - m_ScrollPosition;

		if (m_IsLooping && ItemCount > 0)
		{
			float total = ItemCount * m_ItemSpacing;
			offset = Mathf.Repeat(offset + total * 0.5f, total) - total * 0.5f;
		}

		return offset;
	}

	private int GetSelectedIndex()
	{
		Initialize();

		int selected = -1;
		float minDistance = float.MaxValue;

		for (int i = 0; i < ItemCount; i++)
		{
			float distance = Mathf.Abs(GetItemOffset(i));
			if (distance < minDistance)
			{
				minDistance = distance;
				selected = i;
			}
		}

		return selected;
	}

	private float GetTargetPosition(int index, bool scrollToClosest)
	{
		float target = index * m_ItemSpacing;

		if (m_IsLooping)
		{
			float total = ItemCount * m_ItemSpacing;
			if (scrollToClosest)
			{
				target += Mathf.Round((m_ScrollPosition - target) / total) * total;
			}
			else
			{
				target += Mathf.Floor(m_ScrollPosition / total) * total;
			}
		}

		return target;
	}

	private void LayoutItems()
	{
		float centerX = CenterPoint.position.x;
		List<ScrollDataItem> items = m_ScrollData.ComponentList;

		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] == null)
			{
				continue;
			}

			Vector3 position = items[i].transform.position;
			position.x = centerX + GetItemOffset(i);
			items[i].transform.position = position;
		}
	}

	private void CancelButtonTouches()
	{
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].TouchHandler != null && buttons[i].TouchHandler.m_claimedTouches.Count > 0)
			{
				buttons[i].CancelButton();
			}
		}
	}

	#endregion
}
