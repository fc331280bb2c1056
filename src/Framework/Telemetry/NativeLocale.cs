using System.Globalization;

/// <summary>
/// The device locale as the platform reports it.
/// </summary>
public static class NativeLocale
{
	/// <summary>
	/// The device's two letter ISO country code (e.g. "US"), empty when the device names no country.
	/// </summary>
	public static string GetCountryCode()
	{
		string name = CultureInfo.CurrentCulture.Name;
		if ( string.IsNullOrEmpty( name ) )
		{
			return string.Empty;
		}

		try
		{
			return new RegionInfo( name ).TwoLetterISORegionName;
		}
		catch ( System.ArgumentException )
		{
			return string.Empty;
		}
	}
}
