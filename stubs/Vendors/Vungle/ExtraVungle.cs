// Stand-in for the Vungle ads SDK: no ad is ever available for a placement.
using System;

public static class Vungle
{
	/// <summary>
	/// Asks to play an ad for the placement; <paramref name="onFinished"/> gets (placement, played). Never played here.
	/// </summary>
	public static void PlayAd(string placement, Action<string, bool> onFinished)
	{
		if (onFinished != null)
		{
			onFinished(placement, false);
		}
	}
}
