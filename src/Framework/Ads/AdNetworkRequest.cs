using System;
using System.Linq;
using Advertisement;

/// <summary>
/// Asks an ad network for the first of the sorted ads; no ad configured answers false at once.
/// </summary>
public static class AdNetworkRequest
{
	public static void RequestFirst( IOrderedEnumerable<AdConfig.AdEntry> sortedAds, Action<bool> callback, Action<string, Action<bool>> request )
	{
		AdConfig.AdEntry ad = sortedAds.FirstOrDefault();
		if ( ad == null )
		{
			if ( callback != null )
			{
				callback( false );
			}
			return;
		}

		request( ad.Location, result =>
		{
			if ( callback != null )
			{
				callback( result );
			}
		} );
	}
}
