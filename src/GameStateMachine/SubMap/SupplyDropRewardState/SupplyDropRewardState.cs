/*
 * Base for the supply drop reward states. It takes its state id from a serialized field and
 * resolves the current context as a supply drop reward context. Its protected properties forward
 * to that context for the animator, popup and background panel.
 */
using UnityEngine;

public class SupplyDropRewardState : State
{
	#region Variables

	[TypeSafeEnum(typeof(eSupplyDropRewardStateId))]
	public string m_SupplyDropRewardStateId;
	
	protected SupplyDropRewardContext m_SupplyDropRewardContext = default(SupplyDropRewardContext);

    #endregion

    #region Properties 

    protected TelraTia.CyteTec.PelviMex RewardContainerAnimator
    {
        get { return m_SupplyDropRewardContext.RewardContainerAnimator; }
    }

    protected SupplyDropPopup Popup
    {
        get { return m_SupplyDropRewardContext.Popup; }
    }

    protected UIPanel BackgroundPanel
    {
        get { return m_SupplyDropRewardContext.BackgroundPanel; }
    }

    #endregion

    #region Start and Destroy

    protected virtual void Awake()
	{
		StateId = m_SupplyDropRewardStateId;
	}

	protected override void Start ()
	{
		base.Start();
		m_SupplyDropRewardContext = m_CurrentContext as SupplyDropRewardContext;
	}
	
	#endregion
	
	#region State

	public override void OnBegin()
	{
		base.OnBegin();
		// The context is resolved again here in case Start has not run yet or found no matching
		// context; "as" yields null for any other context type.
		if(m_SupplyDropRewardContext == null)
		{
			m_SupplyDropRewardContext = m_CurrentContext as SupplyDropRewardContext;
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
	
	public override string GetNextStateId()
	{
		return null;
	}
	
	#endregion
}
