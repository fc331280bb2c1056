/*
 * Extends a food item slot so that slotting, clearing and dispensing are passed on to an
 * ApplianceSlotHandler found under the slot's anchor, when one exists. The handler is cached once
 * found, and each forwarding call is skipped while none is found.
 */
using System;
using UnityEngine;

[Serializable]
public class ApplianceItemSlot : FoodItemSlot
{
    protected ApplianceSlotHandler m_SlotHandler;

    public ApplianceSlotHandler SlotHandler
    {
        get
        {
            // While no handler is found, the child search repeats on every access.
            if (m_SlotHandler == null)
            {
                m_SlotHandler = m_Anchor.GetComponentInChildren<ApplianceSlotHandler>();
            }

            return m_SlotHandler;
        }
    }

    public override void SlotItem(FoodItem item)
    {
        base.SlotItem(item);

        if (SlotHandler != null)
        {
            SlotHandler.OnItemSlotted(item);
        }
    }

    public void ResetSlot()
    {
        if (SlotHandler != null)
        {
            SlotHandler.OnItemRemoved();
        }
    }

    public void OnDispensingFromSlot(float completionRatio)
    {
        if (SlotHandler != null)
        {
            SlotHandler.OnDispensingFromSlot(completionRatio);
        }
    }

    public virtual bool IsSlotFilled()
    {
        bool isItemSlotted = m_Item != null;

        if (SlotHandler != null)
        {
            // With a handler present, both the slot's item and the handler must report filled.
            isItemSlotted &= SlotHandler.IsSlotFilled();
        }

        return isItemSlotted;
    }
}
