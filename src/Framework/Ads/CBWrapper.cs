using System;
using System.Collections;
using ChartboostMetrics;
using ChartboostSDK;
using TelraTia.JsonUtilities;

/// <summary>
/// Gatekeeper of the Chartboost interstitials: whether Chartboost is on, the caps of each location (data server
/// document "Chartboost"), the display rules an interstitial must pass, and the intro video's state.
/// With no document Chartboost is off.
/// </summary>
public static class CBWrapper
{
	#region Constants

	/// <summary>Data server key of the Chartboost configuration.</summary>
	public const string MODULE_KEY = "Chartboost";

	/// <summary>The intro video location.</summary>
	public const string INTRO_VIDEO_LOCATION = "IntroVideo";

	private const int DEFAULT_INTRO_VIDEO_TIMEOUT = 5;

	#endregion

	#region Public members

	/// <summary>
	/// Whether the free loop has been completed (the game sets it).
	/// </summary>
	public static Func<bool> IsFreeLoopCompleted = () => true;

	/// <summary>
	/// The rules an interstitial location must pass. The default ones can be swapped for the game's own.
	/// </summary>
	public static Func<string, bool> InterstitialDisplayRules = DefaultInterstitialDisplayRules;

	/// <summary>
	/// Raised when Chartboost is switched on or off.
	/// </summary>
	public static event Action StatusChanged;

	#endregion

	#region Private members

	private static bool m_IsInitialized = false;

	private static bool m_IsEnabled = false;

	private static bool m_IsTestMode = false;

	private static int m_IntroVideoTimeoutTime = DEFAULT_INTRO_VIDEO_TIMEOUT;

	private static LocationMetrics m_Metrics = new LocationMetrics();

	#endregion

	#region Public properties

	public static bool IsChartboostEnabled
	{
		get { return m_IsInitialized && m_IsEnabled; }
	}

	public static bool IsTestMode
	{
		get { return m_IsTestMode; }
	}

	/// <summary>
	/// The caps of each location.
	/// </summary>
	public static LocationMetrics Metrics
	{
		get { return m_Metrics; }
	}

	/// <summary>
	/// Seconds the intro video is waited for.
	/// </summary>
	public static int IntroVideoTimeoutTime
	{
		get { return m_IntroVideoTimeoutTime; }
	}

	/// <summary>
	/// Whether the intro video interstitial has been displayed.
	/// </summary>
	public static bool HasDisplayedVideo { get; private set; }

	/// <summary>
	/// The location of the last interstitial displayed.
	/// </summary>
	public static string LocationName { get; private set; }

	#endregion

	#region Public methods

	/// <summary>
	/// Reads the configuration and follows the interstitials Chartboost displays.
	/// </summary>
	/// <param name="testMode">Whether Chartboost shows test interstitials.</param>
	public static void Initialize( bool testMode )
	{
		m_IsTestMode = testMode;
		m_Metrics = new LocationMetrics();
		LocationName = string.Empty;
		HasDisplayedVideo = false;

		if ( !m_IsInitialized )
		{
			Chartboost.didDisplayInterstitial += OnInterstitialDisplayed;
		}
		m_IsInitialized = true;

		LoadConfiguration( DataServerClient.Instance.GetJSONFileForKey( MODULE_KEY, OnConfigurationReceived ) );
	}

	/// <summary>
	/// Whether the user has bought anything.
	/// </summary>
	public static bool IsPaidUser()
	{
		return InAppStoreController.Instance.HasUserPurchasedProducts();
	}

	/// <summary>
	/// The default rules: Chartboost is on, the location shows for this kind of user, and the free loop rule
	/// allows it. Each call counts an attempt for the location.
	/// </summary>
	public static bool DefaultInterstitialDisplayRules( string location )
	{
		if ( !IsChartboostEnabled || string.IsNullOrEmpty( location ) )
		{
			return false;
		}

		LocationMetric metric = m_Metrics.GetOrCreateLocation( location );
		metric.RecordAttempt();

		int frequency = IsPaidUser() ? metric.PaidFrequency : metric.UnpaidFrequency;
		if ( frequency <= 0 )
		{
			return false;
		}

		if ( !metric.ShowBeforeFreeLoop && !IsFreeLoopCompleted() )
		{
			return false;
		}

		return true;
	}

	#endregion

	#region Private methods

	private static void OnConfigurationReceived( DataServerRequest request )
	{
		if ( request != null && !request.DidError && request.Data != null )
		{
			LoadConfiguration( DataServerClient.Instance.CachedJSONFileForKey( MODULE_KEY ) );
		}
	}

	private static void LoadConfiguration( JSONFile file )
	{
		bool wasEnabled = IsChartboostEnabled;

		Hashtable values = file != null ? file.Values : null;
		m_IsEnabled = values != null && values[ "Enabled" ] is bool && (bool)values[ "Enabled" ];
		m_IntroVideoTimeoutTime = values != null && values.ContainsKey( "IntroVideoTimeoutTime" ) ? Convert.ToInt32( values[ "IntroVideoTimeoutTime" ] ) : DEFAULT_INTRO_VIDEO_TIMEOUT;

		Hashtable locations = values != null ? values[ "Locations" ] as Hashtable : null;
		if ( locations != null )
		{
			foreach ( DictionaryEntry location in locations )
			{
				Hashtable caps = location.Value as Hashtable;
				if ( caps == null )
				{
					continue;
				}

				LocationMetric metric = m_Metrics.GetOrCreateLocation( location.Key.ToString() );
				metric.PaidFrequency = caps.ContainsKey( "PaidFrequency" ) ? Convert.ToInt32( caps[ "PaidFrequency" ] ) : 0;
				metric.UnpaidFrequency = caps.ContainsKey( "UnpaidFrequency" ) ? Convert.ToInt32( caps[ "UnpaidFrequency" ] ) : 0;
				metric.ShowBeforeFreeLoop = caps[ "ShowBeforeFreeLoop" ] is bool && (bool)caps[ "ShowBeforeFreeLoop" ];
			}
		}

		if ( wasEnabled != IsChartboostEnabled && StatusChanged != null )
		{
			StatusChanged();
		}
	}

	private static void OnInterstitialDisplayed( CBLocation location )
	{
		if ( location == null )
		{
			return;
		}

		LocationName = location.name;
		if ( location.name.Contains( INTRO_VIDEO_LOCATION ) )
		{
			HasDisplayedVideo = true;
		}
	}

	#endregion
}
