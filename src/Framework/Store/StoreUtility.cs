namespace TelraTia.InAppStoreModule
{
	/// <summary>
	/// Store helpers.
	/// </summary>
	public static class StoreUtility
	{
		/// <summary>
		/// Whether any store product has been bought (and is unlocked).
		/// </summary>
		public static bool IsAnyProductPurchased()
		{
			foreach ( InAppStoreProduct product in InAppStore.Instance.StoreProducts.Values )
			{
				UnlockableInAppStoreProduct unlockable = product as UnlockableInAppStoreProduct;
				if ( unlockable != null && unlockable.IsUnlocked )
				{
					return true;
				}
			}
			return false;
		}
	}
}
