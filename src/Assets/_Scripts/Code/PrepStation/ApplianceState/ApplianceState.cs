using UnityEngine;

public class ApplianceState : State
{	
	[TypeSafeEnum( typeof(eApplianceStateId) )] public string m_ApplianceStateId;
	protected ApplianceContext m_ApplianceContext = null;

	protected virtual void Awake()
	{
		// The state id comes from the inspector field.
		StateId = m_ApplianceStateId;
	}
	
	protected override void Start()
	{
		base.Start();

		if( m_ApplianceContext == null )
		{
			m_ApplianceContext = m_CurrentContext as ApplianceContext;
		}
	}

	public override void OnBegin()
	{
		base.OnBegin();

		// we do this here just in case Start() hasn't been called yet (switching apps fast on.off can cause Awake() -> OnBegin() without Start() being called first)
		if( m_ApplianceContext == null )
		{
			m_ApplianceContext = m_CurrentContext as ApplianceContext;
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}

	public override void UpdateState()
	{
		base.UpdateState();
	}

	/// <summary>
	/// Null means no following state.
	/// </summary>
	public override string GetNextStateId()
	{
		return null;
	}

	/// <summary>
	/// By default a state accepts no dragged item and handles no drop.
	/// </summary>
	public virtual bool IsValidItem( DraggableItem draggedItem )
	{
		return false;
	}

	public virtual void HandleItemHover( DraggableItem draggedItem, bool isHovering )
	{
		// override to implement
	}

	public virtual bool HandleItemDrop( DraggableItem draggedItem )
	{
		return false;
	}

	public virtual void HandleItemDropFail( DraggableItem draggedItem )
	{
		// override if you want to play hint when user failed to drop an item
	}

	/// <summary>
	/// Fallback when no hint fits: restart the reminder timer and return false, so callers know
	/// nothing was shown.
	/// </summary>
	public virtual bool PlayRandomHint( bool isTreatContainer )
	{
		// override if you have a default hint to play if user doesnt react within a given time
		SingletonComponent<HintManager>.Instance.RestartReminderTimer();
		return false;
	}
}
