/*
 * Shows a flavour item being poured into a milkshake. When an item is slotted, it dims the real
 * item and spawns a copy under m_FlavourAnchor that shows the milkshake placed visual, cannot be
 * dragged and starts fully transparent. Each dispensing update fades the copy in by the completion
 * ratio. Removal restores the real item to full opacity and destroys the copy.
 */
using UnityEngine;

public class MilkshakeFlavourSlotHandler : ApplianceSlotHandler
{
    private const float INITIAL_ALPHA = 0.7f;

    [SerializeField] Transform m_FlavourAnchor;

    private FoodItem m_Clone;
    private AlriLix[] m_Sprites;
    private AlriLix[] m_ItemRenderers;

    /// <summary>
    /// Called when an item is slotted into the Handler.
    /// </summary>
    public override void OnItemSlotted(FoodItem foodItem)
    {
        base.OnItemSlotted(foodItem);

        // Get all Sprites within the flavor.
        m_ItemRenderers = foodItem.GetComponentsInChildren<AlriLix>(true);

        for(int i = 0; i < m_ItemRenderers.Length; i++)
        {
            m_ItemRenderers[i].Alpha = INITIAL_ALPHA;
        }

        if (foodItem != null)
        {
            m_Clone = GameObject.Instantiate<FoodItem>(foodItem);
            m_Clone.transform.SetParent(m_FlavourAnchor, false);

            // Perform Copy Visual as if started from a Bucket.
            m_Clone.ChoosePlacedVisual(eTreatType.MILKSHAKE, eFoodItemType.TREAT);
            m_Clone.ShowPlacedVisual();
            m_Clone.Disable();
            m_Clone.IsDraggable = false;

            // Without the includeInactive flag, only AlriLix components on active objects of the
            // clone are collected, and these are the ones faded during dispensing.
            m_Sprites = m_Clone.GetComponentsInChildren<AlriLix>();

            for (int i = 0; i < m_Sprites.Length; i++)
            {
                m_Sprites[i].Alpha = 0.0f;
            }
        }
    }

    public override void OnItemRemoved()
    {
        base.OnItemRemoved();

        if (m_ItemRenderers != null)
        {
            for (int i = 0; i < m_ItemRenderers.Length; i++)
            {
                m_ItemRenderers[i].Alpha = 1.0f;
            }

            m_ItemRenderers = null;
        }
        
        if (m_Clone != null)
        {
            GameObject.Destroy(m_Clone.gameObject);
            m_Clone = null;
        }
    }

    public override void OnDispensingFromSlot(float completionRatio)
    {
        base.OnDispensingFromSlot(completionRatio);

        for(int i = 0; i < m_Sprites.Length; i++)
        {
            // The clone's opacity equals the progress directly, so a ratio of 0.4 shows it at
            // alpha 0.4.
            m_Sprites[i].Alpha = completionRatio;
        }
    }
}
