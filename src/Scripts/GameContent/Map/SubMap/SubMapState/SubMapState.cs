/*
 * Base for sub map states. The inspector ids name this state and its successor, and subclasses
 * reach the shared context through the SubMapContext cast made in Start.
 */
using UnityEngine;

/// <summary>
/// Base state for the sub map state machine.
/// </summary>
public class SubMapState : State
{
    [TypeSafeEnum(typeof(eSubMapStateId))]
    public string m_SubMapStateId;

    [TypeSafeEnum(typeof(eSubMapStateId))]
    public string m_NextSubMapStateId;

	protected SubMapContext m_SubMapContext;

    protected virtual void Awake()
    {
        // StateId comes from the serialized id in Awake, so it is set before Start runs.
        StateId = m_SubMapStateId;    
    }

    protected override void Start()
    {
        base.Start();
        m_SubMapContext = m_CurrentContext as SubMapContext;
    }

    public virtual void Initialize()
    {
    }

    public override string GetNextStateId()
    {
        return m_NextSubMapStateId; 
    }
}
