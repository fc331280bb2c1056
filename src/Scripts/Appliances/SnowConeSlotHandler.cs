/*
 * Counts how many items have been loaded into a snow cone slot. Each slotting hides the item and
 * turns on the next loaded-state object, and the slot reports filled only once there are as many
 * loads as state objects. Dispensing shrinks the dispensing anchor and starts the shake animations
 * once. Removal resets the count to zero, hides every state and shows the item again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowConeSlotHandler : ApplianceSlotHandler
{
    [SerializeField]
    protected List<GameObject> m_LoadedIngredientStates = new List<GameObject>();

    protected int m_CurrentLoadCount = 0;

    [SerializeField]
    protected Transform m_DispensingAnimAnchor;

    protected ShakeAnimation[] m_ShakeAnimations;
    protected bool m_HasDispensingStarted = false;

    protected bool m_IsInitialized = false;
    public int CurrentLoadedState
    {
        get
        {
            // Zero-based index of the newest load; it is -1 before any item is slotted.
            return m_CurrentLoadCount - 1;
        }
    }

    protected void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Called when an item is slotted into the Handler.
    /// </summary>
    public override void OnItemSlotted(FoodItem foodItem)
    {
        base.OnItemSlotted(foodItem);

        m_FoodItem.gameObject.SetActive(false);

        m_CurrentLoadCount++;

        // Loads beyond the number of state objects still raise the count but show nothing new.
        if (CurrentLoadedState < m_LoadedIngredientStates.Count)
        {
            m_LoadedIngredientStates[CurrentLoadedState].SetActive(true);
        }
    }

    /// <summary>
    /// Called when an item is removed from the Handler.
    /// </summary>
    public override void OnItemRemoved()
    {
        if (m_IsInitialized)
        {
            m_HasDispensingStarted = false;
            if (m_DispensingAnimAnchor != null)
            {
                m_DispensingAnimAnchor.localScale = Vector3.one;
            }
            // This also sets m_CurrentLoadCount back to 0, so removing one item clears every load.
            HideLoadedStates();

            if (m_ShakeAnimations != null)
            {
                for (int i = 0; i < m_ShakeAnimations.Length; i++)
                {
                    m_ShakeAnimations[i].StopAnimating();
                }
            }
        }

        if (m_FoodItem != null)
        {
            m_FoodItem.gameObject.SetActive(true);
        }

        base.OnItemRemoved();
    }

    public override void OnDispensingFromSlot(float completionRatio)
    {
        base.OnDispensingFromSlot(completionRatio);

        if (m_IsInitialized)
        {
            if (!m_HasDispensingStarted)
            {
                m_HasDispensingStarted = true;
                if (m_ShakeAnimations != null)
                {
                    for (int i = 0; i < m_ShakeAnimations.Length; i++)
                    {
                        m_ShakeAnimations[i].StartAnimating();
                    }
                }
            }

            if (m_DispensingAnimAnchor != null)
            {
                m_DispensingAnimAnchor.localScale = Vector3.one * (1f - completionRatio);
            }
        }
    }

    protected override void PlayItemDroppedSFX(FoodItem food)
    {
        //Play Sound Of Ice Pouring.
        AudioManager.Instance.PlaySFX("SSCICI_IG_IceCubes", false, 0.0f, 1.0f);
    }

    public override bool IsSlotFilled()
    {
        // With three state objects, the slot is filled only after three loads, and only if the
        // base check also passes.
        return base.IsSlotFilled() && !(m_CurrentLoadCount < m_LoadedIngredientStates.Count);
    }

    // Protected Methods.
    protected void Initialize()
    {
        if (!m_IsInitialized)
        {
            m_IsInitialized = true;
            if (m_DispensingAnimAnchor != null)
            {
                m_ShakeAnimations = m_DispensingAnimAnchor.GetComponentsInChildren<ShakeAnimation>(true);
            }
            // Starts with no loads and every state object hidden.
            HideLoadedStates();
        }
    }

    protected void HideLoadedStates()
    {
        m_CurrentLoadCount = 0;
        for (int i = 0; i < m_LoadedIngredientStates.Count; i++)
        {
            m_LoadedIngredientStates[i].SetActive(false);
        }
    }
}
