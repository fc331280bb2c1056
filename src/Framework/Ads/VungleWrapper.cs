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

		AdConfig.AdEntry ad = sortedAds.FirstOrDefault();
		if ( ad == null )
		{
			if ( callback != null )
			{
				callback( false );
			}
			return;
		}

		Vungle.PlayAd( ad.Location, ( placement, played ) =>
		{
			if ( callback != null )
			{
				callback( played );
			}
		} );
	}
}
