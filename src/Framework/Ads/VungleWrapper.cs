using System;
using System.Linq;
using Advertisement;

/// <summary>
/// Vungle video ads, configured by the data server document "Vungle".
/// </summary>
public class VungleWrapper : AdWrapper<VungleWrapper>
{
	private const string VUNGLE_CONFIG_KEY = "Vungle";

	public override void Initialize()
	{
		MODULE_KEY = VUNGLE_CONFIG_KEY;
		base.Initialize();
	}

	protected override void HandleAd( IOrderedEnumerable<AdConfig.AdEntry> sortedAds, Action<bool> callback )
	{
		base.HandleAd( sortedAds, callback );
		AdNetworkRequest.RequestFirst( sortedAds, callback, ( location, done ) => Vungle.PlayAd( location, ( placement, played ) => done( played ) ) );
	}
}
