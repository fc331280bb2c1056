/*
 * Tracks every multi-appliance wait state currently waiting for input in one static list, so the
 * shared appliance button is disabled only when none of them can dispense. States join on begin
 * and leave on end, on destroy, or after a press they can dispense for.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiApplianceWaitForInputState : TreatApplianceWaitForInputState
{
    // OVERRIDES
    #region ApplianceWaitForInputState
    public override void OnBegin()
    {
        m_StatesWaitingForInput.Add(this);
        base.OnBegin();
    }

    public override void OnEnd()
    {
        m_StatesWaitingForInput.Remove(this);
        base.OnEnd();
    }

    protected override void OnDestroy()
    {
        // Also removed here because List.Remove tolerates absent entries, keeping the static list
        // free of destroyed states.
        m_StatesWaitingForInput.Remove(this);
        base.OnDestroy();
    }
    #endregion

    #region TreatApplianceWaitForInputState
    protected override void DisableApplianceButton()
    {
        // Only disable appliance button when all appliances are empty.
        for (int i = 0; i < m_StatesWaitingForInput.Count; ++i)
        {
            // One dispensable state anywhere keeps the button enabled.
            if (m_StatesWaitingForInput[i].CanDispense())
            {
                return;
            }
        }

        base.DisableApplianceButton();
    }

    protected override void OnApplianceButtonFired()
    {
        // Presses this state cannot dispense for are ignored and keep it registered.
        if (CanDispense())
        {
            m_StatesWaitingForInput.Remove(this);
            base.OnApplianceButtonFired();
        }
    }
    #endregion

    /// <summary>
    /// Static, so shared across all instances.
    /// </summary>
    private static List<ApplianceWaitForInputState> m_StatesWaitingForInput = new List<ApplianceWaitForInputState>();
}
