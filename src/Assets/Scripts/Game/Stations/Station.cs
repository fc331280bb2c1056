using UnityEngine;
using System;

/// <summary>
/// Represents game objects that are the end point for items and appliance to be dropped into
/// The DropZone is the base class containing logic on how items are displayed as dragged
/// </summary>
public class Station : MonoBehaviour, IHintable
{ 
	// Protected Variables
	[SerializeField]
	protected HintManager.eHintPriority m_HintPriority;
	
	protected DropZone m_DropZone;
	
	public HintManager.eHintPriority HintPriority
	{
		get { return m_HintPriority; }
	}
	
	public DropZone Zone
	{
		get{ return m_DropZone; }
	}
	
	protected virtual void Awake()
	{
		// Initialize drop zone handlers
		m_DropZone = GetComponentInChildren<DropZone>();
		// Each += goes through the property's getter and setter, so handlers already assigned by
		// others are kept.
		m_DropZone.OnDropZoneVerification += OnItemVerifyDropAcceptance;
		m_DropZone.OnItemHovering += OnItemHovering;
		m_DropZone.OnItemDropped += OnItemDropped;
		
		// Register station
		HintManager.Instance.RegisterHintable(this);
	}
	
	protected virtual void OnDestroy()
	{
		// The drop zone may already be destroyed during teardown, so it is checked before
		// unsubscribing.
		if(m_DropZone != null)
		{
			// Disable drop zone handlers
			m_DropZone.OnDropZoneVerification -= OnItemVerifyDropAcceptance;
			m_DropZone.OnItemHovering -= OnItemHovering;
			m_DropZone.OnItemDropped -= OnItemDropped;
		}
		
		// Checked first so unregistering does not go through Instance when no manager exists.
		if(!HintManager.IsInstanceNull)
		{
			// Unregister station
			HintManager.Instance.UnregisterHintable(this);
		}
	}
	
	/// <summary>
	/// Raises the item drop verification drop zone event.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="acceptance">Acceptance.</param>
	protected virtual void OnItemVerifyDropAcceptance(DraggableItem item, Action<bool> acceptance)
	{
		// The default accepts every item. Subclasses override this to reject items, and must still
		// call the callback.
		if(acceptance != null)
		{
			// By default station accepts all items
			acceptance(true);
		}
	}
	
	/// <summary>
	/// Raises the item hovering drop zone event.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="isHovering">If set to <c>true</c> is hovering.</param>
	protected virtual void OnItemHovering(DraggableItem item, bool isHovering)
	{
	}
	
	/// <summary>
	/// Raises the item dropped drop zone event.
	/// </summary>
	/// <param name="item">Item.</param>
	protected virtual void OnItemDropped(DraggableItem item)
	{
	}
	
	/// <summary>
	/// Plays the drop zone hint.
	/// </summary>
	/// <param name="item">Item.</param>
	public virtual void PlayDropZoneHint(TouchableItem item)
	{
		m_DropZone.ToggleOutlineVisibility(true);
	}
	
	/// <summary>
	/// Stops the drop zone hint.
	/// </summary>
	/// <param name="item">Item.</param>
	public virtual void StopDropZoneHint(TouchableItem item)
	{
		m_DropZone.ToggleOutlineVisibility(false);
	}
	
	/// <summary>
	/// Plays the reminder hint.
	/// </summary>
	/// <returns><c>true</c>, if reminder hint was played, <c>false</c> otherwise.</returns>
	public virtual bool PlayReminderHint()
	{
		return false;
	}
	
	/// <summary>
	/// Stops the reminder hint.
	/// </summary>
	public virtual void StopReminderHint()
	{
	}
}
