/*
 * Base behaviour that appliance slots forward to. It tracks the food item in the slot and plays a
 * drop sound, while the dispensing and container hooks are left empty for subclasses.
 */
using UnityEngine;

public class ApplianceSlotHandler : MonoBehaviour
{
    protected FoodItem m_FoodItem;
    protected bool m_IsAnimating;

    public bool IsAnimating { get { return m_IsAnimating; } }

    public virtual void OnItemSlotted(FoodItem foodItem)
    {
        // The new item replaces the previous one, which is destroyed first, so slotting null
        // simply clears the slot.
        if (m_FoodItem != null)
        {
            m_FoodItem.OnDragEnd(DraggableItem.eDragEndAction.DESTROY);
            m_FoodItem = null;
        }

        if (foodItem != null)
        {
            PlayItemDroppedSFX(foodItem);
        }

        m_FoodItem = foodItem;
    }

    public virtual void OnItemRemoved()
    {
        m_FoodItem = null;
    }

    public virtual void OnDispensingFromSlot(float completionRatio)
    {

    }

    public virtual bool IsSlotFilled()
    {
        return m_FoodItem != null;
    }

    public virtual void OnContainerAdded()
    {

    }

    public virtual void OnContainerRemoved()
    {

    }

    public virtual void OnContainerDragged(TouchableItem.eTouchState state, bool isContainerEmpty)
    {

    }

    protected virtual void PlayItemDroppedSFX(FoodItem food)
    {
        AudioManager.Instance.PlaySFX("SSCICI_IG_ItemToItem");
    }
}
