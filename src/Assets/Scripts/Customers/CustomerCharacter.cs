/*
 * Loads a dedicated puppet asset for the special customers and falls back to the inherited loader
 * for every other customer. LoadCustomerAnimation looks up the customer's id in a fixed key table,
 * loads that asset as a child of this object, and keeps its PelviMex component as m_Animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomerCharacter : Customer
{
    /// <summary>
    /// Local position given to the loaded puppet; its rotation is always reset to zero instead.
    /// </summary>
    [SerializeField] private Vector3 m_CharacterOffset = Vector3.zero;

    static readonly Dictionary<eCustomerId, string> CUSTOMER_LOADING_KEYS = new Dictionary<eCustomerId, string>
    {
        {eCustomerId.SPECIAL_CUSTOMER_BLUEBERRY, "BlueberryCostumerPuppet@2x" },
        {eCustomerId.SPECIAL_CUSTOMER_CHERRY, "CherryCostumerPuppet@2x" },
        {eCustomerId.SPECIAL_CUSTOMER_LEMON, "LemonCostumerPuppet@2x" },
        {eCustomerId.SPECIAL_CUSTOMER_ORANGE, "OrangeCostumerPuppet@2x" },
        {eCustomerId.SPECIAL_CUSTOMER_RASPBERRY, "RasberryCostumerPuppet@2x" },
        {eCustomerId.SPECIAL_CUSTOMER_STRAWBERRY, "StrawberryCostumerPuppet@2x" }
    };

    protected override void LoadCustomerAnimation()
    {
        // Ids that have no entry in the table go straight to the base loader.
        if (CUSTOMER_LOADING_KEYS.ContainsKey(m_CustomerData.CustomerId))
        {
            GameObject newPuppet = m_Loader.LoadAndAssignAssetAsChildren(CUSTOMER_LOADING_KEYS[m_CustomerData.CustomerId], this.transform, false, false, false);
            if (newPuppet != null)
            {
                m_Animator = newPuppet.GetComponent<TelraTia.CyteTec.PelviMex>();
                if (m_Animator == null)
                {
                    Debug.LogError("Could not find PelviMex component on GameObject " + newPuppet.name + ", deleting.");
                    // The method still returns after this, so the base loader is not tried and
                    // m_Animator is left null.
                    Destroy(newPuppet);
                }
                else
                {
                    m_Animator.transform.localPosition = m_CharacterOffset;
                    m_Animator.transform.localEulerAngles = Vector3.zero;
                }
                return;
            }
        }

        // Reached when the id has no entry or the load returned null.
        base.LoadCustomerAnimation();
    }
}
