/*
 * Adds to the base tap handling: once the final tap completes the break-open, the chest's payoff
 * flag flies away.
 */
using UnityEngine;

public class ChestRewardBreakOpenState : SupplyDropRewardBreakOpenState 
{
	#region State
		
	protected override void OnButtonTapped()
	{
		base.OnButtonTapped();
	    if (m_IsDone)
	    {
	        ((ChestRewardContext)m_SupplyDropRewardContext).PayoffFlag.Hide();
	    }
	}
	
	#endregion

}
