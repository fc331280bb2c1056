/*
 * Plate slot that accepts only TreatContainer items. It builds a Request from the container, slots
 * the request's visual in place of the dropped item, and reports slotting and unslotting through
 * the two callbacks given to Initialize.
 */
using System;

[Serializable] //Since it's used in grid scroller PlateScrollDataItem. Otherwise it doesn't show up in inspector
public class PlateFoodItemSlot : FoodItemSlot
{
    private Action m_OnItemSlotted;
    private Action m_OnItemUnslotted;

    protected Request m_CreatedRequest = new Request();

    public void Initialize(Action onItemSlotted, Action onItemUnslotted)
    {
        this.m_OnItemSlotted = onItemSlotted;
        this.m_OnItemUnslotted = onItemUnslotted;
    }

    public override void SlotItem(FoodItem item)
    {   
        // Any other item is ignored: nothing is slotted and no callback fires.
        if (item is TreatContainer)
        {
            m_CreatedRequest.CreateRequest(item as TreatContainer);
            base.SlotItem(m_CreatedRequest.RequestVisual);

            m_CreatedRequest.RequestVisual.DropZoneActive = false;
            m_CreatedRequest.RequestVisual.SetInitialPosition();
            item.IsDraggable = false;

            if (m_OnItemSlotted != null)
            {
                m_OnItemSlotted();
            }            
        }
    }

    public override void UnslotItem()
    {
        base.UnslotItem();
        // The request is cleared only after the base unslot, and the unslot callback runs last.
        m_CreatedRequest.ClearRequest();

        if (m_OnItemUnslotted != null)
        {
            m_OnItemUnslotted();
        }  
    }
}
