/// <summary>
/// Where the user is, for telemetry: the device's country and the store's region.
/// </summary>
public static class TelemetryLocationInfo
{
	/// <summary>
	/// The device's country code.
	/// </summary>
	public static string DeviceLocation
	{
		get { return NativeLocale.GetCountryCode(); }
	}

	/// <summary>
	/// The region of the store the products are priced in; empty while the store has not told it.
	/// </summary>
	public static string StoreLocation
	{
		get
		{
			if ( InAppStore.IsInstanceNull )
			{
				return string.Empty;
			}

			foreach ( InAppStoreProduct product in InAppStore.Instance.StoreProducts.Values )
			{
				if ( !string.IsNullOrEmpty( product.TwoLetterISORegionName ) )
				{
					return product.TwoLetterISORegionName;
				}
			}
			return string.Empty;
		}
	}
}
