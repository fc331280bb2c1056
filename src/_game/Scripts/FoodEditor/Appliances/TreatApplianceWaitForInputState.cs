/*
 * Adds treat-container rules to the wait-for-input state: dispensing needs a treat container that
 * is present and empty, and ending the state switches off the ready-to-dispense lights.
 */
using UnityEngine;

public class TreatApplianceWaitForInputState : ApplianceWaitForInputState
{
    // MEMBER VARIABLES
    private TreatApplianceContext m_TreatApplianceContext = null;

    // OVERRIDES
    #region ApplianceWaitForInputState
    protected override void Start()
    {
        base.Start();
        // This is null when the context is not a TreatApplianceContext, and CanDispense then
        // applies only the base checks.
        m_TreatApplianceContext = m_ApplianceContext as TreatApplianceContext;
    }

    public override bool CanDispense()
    {
        if (m_TreatApplianceContext != null)
        {
            if (!m_TreatApplianceContext.HasTreatContainer || !m_TreatApplianceContext.IsContainerEmpty())
            {
                return false;
            }
        }
        return base.CanDispense();
    }

    public override void OnEnd()
    {
        // When the pulse is assigned it takes precedence over the plain light asset, so only one
        // of the two is switched off; the glow is handled separately.
        if (m_ReadyToDispenseLightAssetPulse != null)
        {
            m_ReadyToDispenseLightAssetPulse.IsEnabled = false;
        }
        else if (m_ReadyToDispenseLightAsset != null)
        {
            m_ReadyToDispenseLightAsset.SetActive(false);
        }

        if (m_ReadyToDispenseLightGlow != null)
        {
            m_ReadyToDispenseLightGlow.IsEnabled = false;
        }

        base.OnEnd();
    }
    #endregion
}
