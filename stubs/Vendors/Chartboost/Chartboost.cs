// Stand-in for the Chartboost SDK (namespace ChartboostSDK): no ad is ever available, requests report a failed load.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public enum CBImpressionError
	{
		Internal,
		InternetUnavailable,
		NetworkFailure,
		NoAdFound,
		TooManyConnections,
		SessionNotStarted
	}

	public class CBLocation
	{
		private static readonly Dictionary<string, CBLocation> s_Locations = new Dictionary<string, CBLocation>();

		public readonly string name;

		private CBLocation(string name)
		{
			this.name = name;
		}

		public static CBLocation locationFromName(string name)
		{
			name = name ?? string.Empty;
			if (!s_Locations.TryGetValue(name, out CBLocation location))
			{
				location = new CBLocation(name);
				s_Locations.Add(name, location);
			}
			return location;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action didPauseClickForConfirmation;

		static Chartboost()
		{
			// a world reset drops the handlers of the views it destroys
			UnityEngine.PlayerLoop.Resetting += () =>
			{
				didDisplayInterstitial = null;
				didFailToLoadInterstitial = null;
				didDismissInterstitial = null;
				didCloseInterstitial = null;
				didPauseClickForConfirmation = null;
			};
		}

		// Raised by the game's own on-screen interstitial (CBGUIInterstitial) as the real SDK raises them for its own.
		public static void didDisplayGUIInterstitialEvent(string location)
		{
			didDisplayInterstitial?.Invoke(CBLocation.locationFromName(location));
		}

		public static void didDismissGUIInterstitialEvent(string location)
		{
			didDismissInterstitial?.Invoke(CBLocation.locationFromName(location));
		}

		public static void didCloseGUIInterstitialEvent(string location)
		{
			didCloseInterstitial?.Invoke(CBLocation.locationFromName(location));
		}

		public static void didPauseClickForGUIInterstitialConfirmation()
		{
			didPauseClickForConfirmation?.Invoke();
		}
	}
}
