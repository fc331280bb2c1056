/*
 * Station that takes a single treat container into its treat slot by drag and drop. Drop
 * acceptance and the drop itself both rely on GetValidTreatContainer, so a drop succeeds only for
 * a TreatContainer and only while the slot is empty. Any other drop ends its drag with the default
 * action. Once slotted, the container is set to accept ingredients and is flagged as being on the
 * station.
 */
using System;
using UnityEngine;

public class PrepStation : Station
{
    [SerializeField] protected FoodItemSlot m_TreatSlot;

    public FoodItemSlot TreatSlot { get { return m_TreatSlot; } }

    protected override void OnItemVerifyDropAcceptance(DraggableItem item, Action<bool> acceptance)
    {
        if(acceptance != null)
        {
            acceptance(GetValidTreatContainer(item) != null);
        }
    }

    protected override void OnItemDropped(DraggableItem item)
    {
        base.OnItemDropped(item);

        TreatContainer treatContainer = GetValidTreatContainer(item);
        if (treatContainer != null)
        {
            FoodItem containerItem = item as FoodItem;

            m_TreatSlot.SlotItem(containerItem);
            m_TreatSlot.Item.SetInitialPosition();

            (m_TreatSlot.Item as TreatContainer).DropZoneActive = true; // allow the container to accept ingredients...
            (m_TreatSlot.Item as TreatContainer).IsOnPrepStation = true;
            item.OnDragEnd(DraggableItem.eDragEndAction.SNAP_BACK);

            // A container that already holds food items fires the minimum-requirements event as
            // soon as it is placed.
            if((m_TreatSlot.Item as TreatContainer).FoodItems.Count > 0)
            {
                GameEvents.Fire(GameEvent.OnTreatMetMinimumRequirements, this, treatContainer);
            }

            AudioManager.Instance.PlaySFX("SSCICI_IG_ItemToTable");
        }
        else
        {
            item.OnDragEnd();
        }
    }

    protected TreatContainer GetValidTreatContainer(DraggableItem item)
    {
        if (m_TreatSlot.Item == null && item is TreatContainer)
        {
            return item as TreatContainer;
        }
        return null;
    }

    public override void PlayDropZoneHint(TouchableItem item)
    {
        // The hint plays for a container while the slot is empty, or for a food item that the
        // slotted container can take.
        if ((item is TreatContainer && m_TreatSlot.Item == null) || CanItemBePlaced(item as FoodItem))
        {
            base.PlayDropZoneHint(item);
        }
    }

    bool CanItemBePlaced(FoodItem foodItem)
    {
        if (m_TreatSlot.Item != null && foodItem != null)
        {
            // Only TreatContainers pass GetValidTreatContainer, so the slotted item is taken to be
            // one.
            TreatContainer treatContainer = m_TreatSlot.Item as TreatContainer;
            return treatContainer.DropZoneActive && treatContainer.HasValidSlot(foodItem.GetFoodItemType()) && !treatContainer.IsExcludedHintFoodItem(foodItem.FoodItemId);
        }

        return false;
    }
}
