/*
 * Supplies the user properties that hold for the whole run, as plain strings: the application
 * version and the device name. Every read of KeyValuePairs builds a new dictionary and re-reads
 * both values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Telemetry.Services.Properties
{
    public static class DefaultStaticUserProperties
    {
        public static IDictionary<string, string> KeyValuePairs
        {
            get { return GetKeyValuePairs(); }
        }

        private static IDictionary<string, string> GetKeyValuePairs()
        {
            return new Dictionary<string, string>
            {
                {Keys.APP_VERSION, Application.version},
                {Keys.DEVICE_NAME, Utils.GetDeviceName()}
            };
        }

		public static class Keys
		{
			public const string APP_VERSION = "APP_VERSION";
			public const string DEVICE_NAME = "DEVICE_NAME";
		}
	}
}
