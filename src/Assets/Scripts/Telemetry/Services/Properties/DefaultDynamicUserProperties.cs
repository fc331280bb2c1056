/*
 * Builds the telemetry user properties that have to be read at the moment they are sent. Each key
 * maps to a parameterless function that returns the current value as a string, so a value is
 * computed only when its function is invoked. Every read of KeyValuePairs creates a new
 * dictionary, so a caller can change what it receives without affecting later reads. The readers
 * pull from location info, localization, user preferences, the in-app store and the hardware
 * manager. Boolean readers return bool.ToString output, which is "True" or "False". Keys holds the
 * property names that are reported, and Defaults holds the starting value of each reader.
 */
using System;
using System.Collections.Generic;
using TelraTia.Settings.Configurations;
using UnityEngine;

namespace TelraTia.Telemetry.Services.Properties
{
    public static class DefaultDynamicUserProperties
    {
        /// <summary>
        /// In a .NET custom format string each "/" is replaced by the current culture's date
        /// separator, so the separators in the output can differ by locale. That includes the ones
        /// between the time fields.
        /// </summary>
        private const string TIMESTAMP_FORMAT = "yyyy/MM/dd hh/mm/ss";
        private const string SUBSCRIPTION_DATE_TIME_FORMAT = "yyyyMMdd";
        /// <summary>
        /// The dictionary holds delegates rather than values, so a consumer has to invoke each Func
        /// to get the current reading.
        /// </summary>
        public static IDictionary<string, Func<string>> KeyValuePairs
        {
            get { return GetKeyValuePairs(); }
        }

        private static IDictionary<string, Func<string>> GetKeyValuePairs()
        {
            // A collection initializer calls Add for each entry, so listing the same key twice
            // would throw ArgumentException each time the getter runs.
            return new Dictionary<string, Func<string>>
            {
	            {Keys.DEVICE_LOCATION, GetDeviceLocation},
				{Keys.IS_ADVERTISEMENT_ENABLED, IsAdvertisementEnabled},
				{Keys.IS_INTERNAL_DEVICE, IsInternalDevice},
				{Keys.IS_MUSIC_ENABLED, IsMusicEnabled},
				{Keys.IS_SANDBOX_USER, IsSandboxUser},
				{Keys.IS_VOICEOVER_ENABLED, IsVoiceoverEnabled},
				{Keys.LANGUAGE, GetLanguage},
				{Keys.LOCATION, GetStoreLocation},
				{Keys.TIMESTAMP, GetTimestamp}
			};
		}

		private static string GetDeviceLocation()
        {
            return TelemetryLocationInfo.DeviceLocation;
        }

		/// <summary>
		/// The Defaults value only seeds the local variable. The returned string is whatever
		/// LocalizationManager.Instance reports as its Language.
		/// </summary>
		private static string GetLanguage()
		{
			string language = Defaults.LANGUAGE;

			language = LocalizationManager.Instance.Language;

			return language;
		}

		private static string GetStoreLocation()
        {
            return TelemetryLocationInfo.StoreLocation;
        }

		private static string GetSubscriptionDuration()
		{
			string subscriptionDuration = Defaults.SUBSCRIPTION_DURATION;

			return subscriptionDuration;
		}

		private static string GetSubscriptionEndDate()
		{
			string subscriptionEndDate = Defaults.SUBSCRIPTION_END_DATE;

			return subscriptionEndDate;
		}

		private static string GetSubscriptionStartDate()
		{
			string subscriptionStartDate = Defaults.SUBSCRIPTION_START_DATE;

			return subscriptionStartDate;
		}

		private static string GetTrialEndDate()
		{
			string subscriptionTrialEndDate = Defaults.SUBSCRIPTION_TRIAL_END_DATE;

			return subscriptionTrialEndDate;
		}

		private static string GetTrialStartDate()
		{
			string subscriptionTrialStartDate = Defaults.SUBSCRIPTION_TRIAL_START_DATE;

			return subscriptionTrialStartDate;
		}

		/// <summary>
		/// Returns the user's advertisement preference from UserPreferences as "True" or "False".
		/// The Defaults value is assigned first and then replaced.
		/// </summary>
		private static string IsAdvertisementEnabled()
		{
			bool advertisementIsEnabled = Defaults.IS_ADVERTISEMENT_ENABLED;

            advertisementIsEnabled = UserPreferences.AdvertisementsEnabled;

			return advertisementIsEnabled.ToString();
		}

		/// <summary>
		/// Reads a saved flag from SaveManager under a fixed key and passes the Defaults value as
		/// the second argument. Unlike the dictionary readers, it returns a bool rather than a
		/// string.
		/// </summary>
		private static bool IsAdvertisementHelperEnabled()
		{
			bool advertisementHelperIsEnabled = Defaults.IS_ADVERTISEMENT_HELPER_ENABLED;

			advertisementHelperIsEnabled = SaveManager.Instance.Load("AdvertisementPromoKey", advertisementHelperIsEnabled);

			return advertisementHelperIsEnabled;
		}

		/// <summary>
		/// Same pattern as IsAdvertisementHelperEnabled, but with its own save key and default.
		/// </summary>
		private static bool IsChartboostEnabled()
		{
			bool chartboostIsEnabled = Defaults.IS_CHARTBOOST_ENABLED;

			chartboostIsEnabled = SaveManager.Instance.Load("PromoPopup", chartboostIsEnabled);

			return chartboostIsEnabled;
		}

		private static string IsSandboxUser()
		{
			bool sandboxIsEnabled = Defaults.IS_SANDBOX_USER;

			sandboxIsEnabled = InAppStore.Instance.IsSandboxUser;

			return sandboxIsEnabled.ToString();
		}

		private static string IsInternalDevice()
		{
			bool internalDeviceIsEnabled = Defaults.IS_INTERNAL_DEVICE;
			
			internalDeviceIsEnabled = HardwareManager.Instance.IsInternalDevice;

			return internalDeviceIsEnabled.ToString();
		}

		/// <summary>
		/// Starts from Defaults.IS_PAID_USER (false) and ORs in one term per pack, so the result
		/// becomes "True" once any single non-free pack is unlocked. A free pack never counts, even
		/// when unlocked, and an empty pack list yields "False". Example: pack A (free, unlocked)
		/// and pack B (paid, locked) give false | (true &amp;&amp; false) | (false &amp;&amp;
		/// true), which is "False".
		/// </summary>
		private static string IsPaidUser()
		{
			bool paidUserIsEnabled = Defaults.IS_PAID_USER;

			// Have to check if ANY pack that isn't free has been unlocked
			foreach (PackDefinition.Pack pack in PackDefinition.Instance.Packs)
			{
				paidUserIsEnabled |= (LockableItem.IsPackUnlocked(pack.Name) && !pack.IsFree);
			}

			return paidUserIsEnabled.ToString();
		}

		private static string IsMusicEnabled()
		{
			bool musicIsEnabled = Defaults.IS_MUSIC_ENABLED;
            musicIsEnabled = UserPreferences.MusicEnabled;

			return musicIsEnabled.ToString();
		}

		/// <summary>
		/// Public, unlike the other readers, so it can also be called directly. It returns the
		/// voiceover preference as "True" or "False".
		/// </summary>
		public static string IsVoiceoverEnabled()
		{
			bool voiceoverIsEnabled = Defaults.IS_VOICEOVER_ENABLED;
            voiceoverIsEnabled = UserPreferences.VoiceoversEnabled;
			return voiceoverIsEnabled.ToString();
		}

		/// <summary>
		/// Uses local time from DateTime.Now, not UTC, and formats it with TIMESTAMP_FORMAT under
		/// the current culture.
		/// </summary>
		private static string GetTimestamp()
        {
            return DateTime.Now.ToString(TIMESTAMP_FORMAT);
        }

		/// <summary>
		/// The property names that are sent. Some are lower camel case and some are upper snake
		/// case, and the exact strings are what get reported, so changing a value renames that
		/// property.
		/// </summary>
		public static class Keys
		{
			public const string DEVICE_LOCATION = "deviceLocation";
			public const string IS_ADVERTISEMENT_ENABLED = "ADVERTISEMENTS_ENABLED";
			public const string IS_INTERNAL_DEVICE = "INTERNAL_DEVICE";
			public const string IS_MUSIC_ENABLED = "IS_MUSIC_ENABLED";
			public const string IS_PAID_USER = "IS_PAID_USER";
			public const string IS_SANDBOX_USER = "SANDBOX_USER";
			public const string IS_VOICEOVER_ENABLED = "IS_VOICEOVER_ENABLED";
			public const string LANGUAGE = "LANGUAGE";
			public const string LOCATION = "location";
			public const string SUBSCRIPTION_DURATION = "SUBSCRIPTION_DURATION";
			public const string SUBSCRIPTION_END_DATE = "SUBSCRIPTION_EXPIRATION_DATE";
			public const string SUBSCRIPTION_START_DATE = "SUBSCRIPTION_DATE";
			public const string SUBSCRIPTION_TRIAL_END_DATE = "TRIAL_EXPERATION_DATE";
			public const string SUBSCRIPTION_TRIAL_START_DATE = "TRIAL_DATE";
			public const string TIMESTAMP = "timestamp";
		}

		/// <summary>
		/// Starting value of each reader. Music and voiceover start as true, the other flags start
		/// as false, and text fields start as "Unknown" or "N/A".
		/// </summary>
		private class Defaults
		{
			public const bool   IS_ADVERTISEMENT_ENABLED = false;
			public const bool   IS_ADVERTISEMENT_HELPER_ENABLED = false;
			public const bool   IS_CHARTBOOST_ENABLED = false;
			public const bool   IS_INTERNAL_DEVICE = false;
			public const bool   IS_MUSIC_ENABLED = true;
			public const bool   IS_PAID_USER = false;
			public const bool   IS_SANDBOX_USER = false;
			public const bool   IS_VOICEOVER_ENABLED = true;
			public const string LANGUAGE = "Unknown";
			public const string SUBSCRIPTION_DURATION = "N/A";
			public const string SUBSCRIPTION_END_DATE = "N/A";
			public const string SUBSCRIPTION_START_DATE = "N/A";
			public const string SUBSCRIPTION_TRIAL_END_DATE = "N/A";
			public const string SUBSCRIPTION_TRIAL_START_DATE = "N/A";
		}
	}
}
