using System;
using Advertisement;
using Swrve.Messaging;

namespace TelraTia.Swrve.Advertisements
{
	/// <summary>
	/// Serves interstitials as Swrve in-app message campaigns, one per location.
	/// </summary>
	public class SwrveAdHandler : AdHandler<SwrveAdHandler>
	{
		protected override void ShowAd( AdConfig.AdEntry ad, bool testMode, Action<bool> onResult )
		{
			SwrveInterstitials.ShowMessageForLocation( ad.Location, ( location, shown ) => onResult( shown ) );
		}
	}
}
