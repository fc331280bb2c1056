/*
 * Crate variant of the add-to-truck state. It skips the home-button fade and the asset cleanup,
 * hides the UI anchor on exit, and continues to the creativity lab state.
 */
using UnityEngine;

public class CrateRewardAddToTruckState : SupplyDropRewardAddToTruckState
{
	public override void OnEnd ()
	{
		base.OnEnd ();
		m_SupplyDropRewardContext.HideUIAnchor();
	}

    public override string GetNextStateId()
    {
        return eSupplyDropRewardStateId.REVEAL_CREATIVITY_LAB;
    }

    protected override void DisplaySubMapUI()
    {
    }

    protected override void CleanUpAssets()
    {
        //do not cleanup yet
    }
}
