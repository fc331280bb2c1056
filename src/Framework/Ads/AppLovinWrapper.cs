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
		AdNetworkRequest.RequestFirst( sortedAds, callback, ( location, done ) => AppLovin.ShowInterstitial( location, ( placement, shown ) => done( shown ) ) );
	}
}
