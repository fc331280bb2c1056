using System;
using System.Collections;
using System.Collections.Generic;

namespace Advertisement
{
	/// <summary>
	/// Configuration of an ad network wrapper, read from its data server document (key: the wrapper's module key).
	/// </summary>
	public class AdConfig
	{
		#region Nested types

		/// <summary>
		/// One ad placement: where it shows, how often, and its priority among the placements of the location.
		/// </summary>
		public class AdEntry
		{
			/// <summary>The location (e.g. "WorldMap").</summary>
			public string Location = string.Empty;

			/// <summary>The location prefix the placement is limited to; empty for any.</summary>
			public string LocationPrefix = string.Empty;

			/// <summary>Whether the placement still shows while the promotional toggle is on.</summary>
			public bool IsWhiteListed = false;

			/// <summary>Show on every n-th attempt for a paid user; 0 never.</summary>
			public int PaidFrequency = 0;

			/// <summary>Show on every n-th attempt for an unpaid user; 0 never.</summary>
			public int UnpaidFrequency = 0;

			/// <summary>Minimum seconds between two ads of a timed location.</summary>
			public int SecondsBetweenInterstitials = 0;

			/// <summary>Lower first.</summary>
			public int Priority = 0;

			/// <summary>
			/// Whether the keys a placement needs were given (a location).
			/// </summary>
			public bool CheckRequiredKeys()
			{
				return !string.IsNullOrEmpty( Location );
			}

			public static AdEntry FromHashtable( Hashtable table )
			{
				AdEntry entry = new AdEntry();
				if ( table == null )
				{
					return entry;
				}

				entry.Location = GetString( table, "Location", entry.Location );
				entry.LocationPrefix = GetString( table, "LocationPrefix", entry.LocationPrefix );
				entry.IsWhiteListed = GetBool( table, "IsWhiteListed", entry.IsWhiteListed );
				entry.PaidFrequency = GetInt( table, "PaidFrequency", entry.PaidFrequency );
				entry.UnpaidFrequency = GetInt( table, "UnpaidFrequency", entry.UnpaidFrequency );
				entry.SecondsBetweenInterstitials = GetInt( table, "SecondsBetweenInterstitials", entry.SecondsBetweenInterstitials );
				entry.Priority = GetInt( table, "Priority", entry.Priority );
				return entry;
			}
		}

		/// <summary>
		/// A wrapper's configuration.
		/// </summary>
		public struct Entry
		{
			/// <summary>
			/// The configuration when there is none: ads off.
			/// </summary>
			public static readonly Entry Empty;

			public bool Enabled;

			public bool UseAdvertisementButton;

			/// <summary>Whether interstitials show on the first run.</summary>
			public bool IntersitialsFirstRun;

			/// <summary>Whether ads show before the free loop is completed.</summary>
			public bool ShowAdsBeforeFreeLoop;

			/// <summary>Minimum seconds between two interstitials.</summary>
			public int InterstitialsTimeInterval;

			public bool TestModeEnabled;

			/// <summary>Locations whose placements also wait their own SecondsBetweenInterstitials.</summary>
			public List<string> TimedLocations;

			public List<AdEntry> Ads;

			static Entry()
			{
				Entry empty = new Entry();
				empty.Enabled = false;
				empty.UseAdvertisementButton = false;
				empty.IntersitialsFirstRun = false;
				empty.ShowAdsBeforeFreeLoop = false;
				empty.InterstitialsTimeInterval = 0;
				empty.TestModeEnabled = false;
				empty.TimedLocations = new List<string>();
				empty.Ads = new List<AdEntry>();
				Empty = empty;
			}

			/// <summary>
			/// Reads a configuration; missing keys keep the values of <see cref="Empty"/>.
			/// </summary>
			public static Entry FromHashtable( Hashtable table )
			{
				Entry entry = Empty;
				entry.TimedLocations = new List<string>();
				entry.Ads = new List<AdEntry>();

				if ( table == null )
				{
					return entry;
				}

				entry.Enabled = GetBool( table, "Enabled", entry.Enabled );
				entry.UseAdvertisementButton = GetBool( table, "UseAdvertisementButton", entry.UseAdvertisementButton );
				entry.IntersitialsFirstRun = GetBool( table, "IntersitialsFirstRun", entry.IntersitialsFirstRun );
				entry.ShowAdsBeforeFreeLoop = GetBool( table, "ShowAdsBeforeFreeLoop", entry.ShowAdsBeforeFreeLoop );
				entry.InterstitialsTimeInterval = GetInt( table, "InterstitialsTimeInterval", entry.InterstitialsTimeInterval );
				entry.TestModeEnabled = GetBool( table, "TestModeEnabled", entry.TestModeEnabled );

				ArrayList timedLocations = table[ "TimedLocations" ] as ArrayList;
				if ( timedLocations != null )
				{
					foreach ( object location in timedLocations )
					{
						if ( location != null )
						{
							entry.TimedLocations.Add( location.ToString() );
						}
					}
				}

				ArrayList ads = table[ "Ads" ] as ArrayList;
				if ( ads != null )
				{
					foreach ( object ad in ads )
					{
						Hashtable adTable = ad as Hashtable;
						if ( adTable != null )
						{
							entry.Ads.Add( AdEntry.FromHashtable( adTable ) );
						}
					}
				}

				return entry;
			}
		}

		#endregion

		#region Value readers

		private static string GetString( Hashtable table, string key, string defaultValue )
		{
			object value = table.ContainsKey( key ) ? table[ key ] : null;
			return value != null ? value.ToString() : defaultValue;
		}

		private static bool GetBool( Hashtable table, string key, bool defaultValue )
		{
			object value = table.ContainsKey( key ) ? table[ key ] : null;
			if ( value is bool )
			{
				return (bool)value;
			}
			bool result;
			return value != null && bool.TryParse( value.ToString(), out result ) ? result : defaultValue;
		}

		private static int GetInt( Hashtable table, string key, int defaultValue )
		{
			object value = table.ContainsKey( key ) ? table[ key ] : null;
			if ( value == null )
			{
				return defaultValue;
			}
			try
			{
				return Convert.ToInt32( value, System.Globalization.CultureInfo.InvariantCulture );
			}
			catch ( FormatException )
			{
				return defaultValue;
			}
			catch ( InvalidCastException )
			{
				return defaultValue;
			}
		}

		#endregion
	}
}
