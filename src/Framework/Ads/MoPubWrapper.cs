using System;
using System.Linq;
using Advertisement;

/// <summary>
/// MoPub interstitials, configured by the data server document "MoPub".
/// </summary>
public class MoPubWrapper : AdWrapper<MoPubWrapper>
{
	private const string MOPUB_CONFIG_KEY = "MoPub";

	public override void Initialize()
	{
		MODULE_KEY = MOPUB_CONFIG_KEY;
		base.Initialize();
	}

	protected override void HandleAd( IOrderedEnumerable<AdConfig.AdEntry> sortedAds, Action<bool> callback )
	{
		base.HandleAd( sortedAds, callback );
		AdNetworkRequest.RequestFirst( sortedAds, callback, ( location, done ) => MoPub.RequestInterstitialAd( location, ( adUnitId, loaded ) => done( loaded ) ) );
	}
}
