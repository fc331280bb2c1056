// Stand-in for the Swrve SDK's in-app message campaigns used as interstitials: no campaign is ever available.
using System;

namespace Swrve.Messaging
{
	public static class SwrveInterstitials
	{
		/// <summary>
		/// Asks Swrve to show the campaign message for the location; <paramref name="onResult"/> gets (location, shown). Never shown here.
		/// </summary>
		public static void ShowMessageForLocation(string location, Action<string, bool> onResult)
		{
			if (onResult != null)
			{
				onResult(location, false);
			}
		}
	}
}
