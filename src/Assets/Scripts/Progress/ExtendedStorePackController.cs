/*
 * A store pack controller that redraws its pack whenever a static initialization event fires and
 * builds a text dump comparing the pack's own fields with what InAppStore reports.
 */
using UnityEngine;

/// <summary>
/// Refreshes the pack visual once Swrve is initialized and exposes pack debug info.
/// </summary>
public class ExtendedStorePackController : StorePackController
{
    #region Unity Functions

    protected override void Awake()
    {
        base.Awake();

        // The event is static, so the handler must be removed in OnDestroy or the event would keep
        // calling into a destroyed controller.
        SwrveComponent.m_OnSwrveInitialized += UpdatePackVisual;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SwrveComponent.m_OnSwrveInitialized -= UpdatePackVisual;
    }
    #endregion

    #region Public functions

    /// <summary>
    /// Returns a multi-line string: the product name and the pack's cached unlock, sale,
    /// price-display and price values, then the same checks queried from InAppStore by product name
    /// or pack, for side-by-side comparison.
    /// </summary>
    public string PackInfo()
    {
        string text = string.Empty;

        text += Pack.ProductName + "\n";
        text += "    - Is Unlocked: " + Pack.IsUnlocked + "\n";
        text += "    - Is On Sale: " + Pack.IsOnSale + "\n";
        text += "    - Show Old $: " + Pack.ShowOriginalPrice + "\n";
        text += "    - Show Discount: " + Pack.ShowDiscount + "\n";
        text += "    - Original Price: " + Pack.OriginalPrice + "\n";
        text += "    - Current Price: " + Pack.Price + "\n";

        text += " vs InAppStore values\n";
        text += "    - Is Unlocked: " + InAppStore.Instance.IsProductUnlocked(Pack.ProductName) + "\n";
        text += "    - Is On Sale: " + InAppStore.Instance.IsOnSale(Pack.ProductName) + "\n";
        text += "    - Show Old $: " + InAppStore.Instance.ShowOriginalPrice(Pack) + "\n";
        text += "    - Show Discount: " + InAppStore.Instance.ShowDiscount(Pack) + "\n";
        text += "    - Original Price: " + InAppStore.Instance.GetOriginalSalePrice(Pack) + "\n";

        return text;
    }

    #endregion
}
