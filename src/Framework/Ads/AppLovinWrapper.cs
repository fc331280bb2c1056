using System;
using System.Linq;
using Advertisement;

/// <summary>
/// AppLovin interstitials, configured by the data server document "AppLovin".
/// </summary>
public class AppLovinWrapper : AdWrapper<AppLovinWrapper>
{
	private const string APPLOVIN_CONFIG_KEY = "AppLovin";

	public override void Initialize()
	{
		MODULE_KEY = APPLOVIN_CONFIG_KEY;
		base.Initialize();
	}

	protected override void HandleAd( IOrderedEnumerable<AdConfig.AdEntry> sortedAds, Action<bool> callback )
	{
		base.HandleAd( sortedAds, callback );

		AdConfig.AdEntry ad = sortedAds.FirstOrDefault();
		if ( ad == null )
		{
			if ( callback != null )
			{
				callback( false );
			}
			return;
		}

		AppLovin.ShowInterstitial( ad.Location, ( placement, shown ) =>
		{
			if ( callback != null )
			{
				callback( shown );
			}
		} );
	}
}
