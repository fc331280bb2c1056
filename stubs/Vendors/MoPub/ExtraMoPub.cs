// Stand-in for the MoPub ads SDK: the network never fills, so every interstitial request answers "not loaded".
using System;

public static class MoPub
{
	/// <summary>
	/// Asks for an interstitial for the ad unit; <paramref name="onLoaded"/> gets (adUnitId, loaded). Never loaded here.
	/// </summary>
	public static void RequestInterstitialAd(string adUnitId, Action<string, bool> onLoaded)
	{
		if (onLoaded != null)
		{
			onLoaded(adUnitId, false);
		}
	}
}
