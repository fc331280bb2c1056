/*
 * Shows a frozen yogurt slot through named icon renderers instead of the food item itself.
 * Slotting enables the icon whose name equals the item's id and, for a colour-ramped item, retints
 * the final asset's AlriLix; removal hides every icon and reactivates the item. Yogurt drops play
 * their own sound effect.
 */
using UnityEngine;

public class FrozenYogurtSlotHandler : WaveDispensingSlotHandler
{
    [Header("FroYo")]
    [SerializeField] protected Renderer[] m_SlotIcons = null;

    // Unity.
    #region MonoBehaviour.
    protected override void Awake()
    {
        base.Awake();
        HideSlotIcons();
    }
    #endregion

    // Overrides.
    #region ApplianceSlotHandler.
    public override void OnItemSlotted(FoodItem foodItem)
    {
        base.OnItemSlotted(foodItem);
        m_FoodItem.gameObject.SetActive(false);

        // Update icons.
        for (int i = 0; i < m_SlotIcons.Length; ++i)
        {
            // Icons are matched by renderer GameObject name against the id string, so an icon
            // shows only if its name equals the id exactly.
            if (m_SlotIcons[i].name.CompareTo((string)m_FoodItem.FoodItemId) == 0)
            {
                m_SlotIcons[i].enabled = true;
            
                if (m_FoodItem.ColourRamp != null && 
                    m_FinalAsset != null)
                {
				    // The true argument also searches inactive children.
				    AlriLix alriLix = m_FinalAsset.GetComponentInChildren<AlriLix>(true);
				    if (alriLix != null)
                    {
					    // The colour comes from the item's ramp index and ramp amount.
					    alriLix.color = GenericFunctions.GetMultiColorRampColor(m_FoodItem.ColourRampIndex, m_FoodItem.ColourRampAmount);
                        // Renderer.material gives this renderer its own material instance, so the
                        // shader and ramp changes affect only this asset.
                        alriLix.MeshRenderer.material.shader = Shader.Find("TelraTia/Color Ramp Alpha Multi");
					    alriLix.MeshRenderer.material.SetTexture("_RampTex", m_FoodItem.ColourRamp);
				    }
			    }
            }
            else
            {
                // Hide all other appliance slot icons.
                m_SlotIcons[i].enabled = false;
            }
        }
    }

    public override void OnItemRemoved()
    {
        // Update icons.
        HideSlotIcons();

        // Make sure fod item is set to active.
        if (m_FoodItem != null)
        {
            m_FoodItem.gameObject.SetActive(true);
        }

        base.OnItemRemoved();
    }
    #endregion

    // Functions.
    protected void HideSlotIcons()
    {
        for (int i = 0; i < m_SlotIcons.Length; ++i)
        {
            m_SlotIcons[i].enabled = false;
        }
    }

    // Overrides.
    #region AppliancSlotHandler.    
    protected override void PlayItemDroppedSFX(FoodItem food)
    {
        // Yogurt drops get their own sound; every other type uses the base sound.
        if (eFoodItemId.GET_TYPE[food.FoodItemId] == eFoodItemType.YOGURT)
        {
            AudioManager.Instance.PlaySFX("SSCICI_IG_Yogurt");
        }
        else
        {
            base.PlayItemDroppedSFX(food);
        }
    }
    #endregion
}
