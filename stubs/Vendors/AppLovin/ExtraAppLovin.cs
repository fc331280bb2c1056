// Stand-in for the AppLovin ads SDK: the network never fills, so every interstitial request answers "no ad".
using System;

public static class AppLovin
{
	/// <summary>
	/// Asks to show an interstitial for the placement; <paramref name="onResult"/> gets (placement, shown). Never shown here.
	/// </summary>
	public static void ShowInterstitial(string placement, Action<string, bool> onResult)
	{
		if (onResult != null)
		{
			onResult(placement, false);
		}
	}
}
