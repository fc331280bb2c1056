using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The "rate this app" prompt: opens the rate popup when the app is not rated yet, the device is online and the
/// user did not ask to be reminded later in the last days; rating opens the app's store page.
/// </summary>
public class RateThisAppManager : SingletonComponent<RateThisAppManager>
{
	#region Constants

	public const string RATE_THIS_APP_ACTION_KEY = "GO_TO_RATE_THIS_APP";

	public const string IS_APP_RATED_SAVE_KEY = "RateThisApp_IsAppRated";

	public const string REMIND_LATER_SAVE_KEY = "RateThisApp_RemindLaterDate";

	/// <summary>
	/// Days the prompt waits after "remind me later".
	/// </summary>
	public const int REMIND_LATER_DAYS = 3;

	private const string STORE_URL_FORMAT = "market://details?id={0}";

	#endregion

	#region Private members

	private string m_AppId = string.Empty;

	#endregion

	#region Public properties

	public string AppId
	{
		get { return m_AppId; }
	}

	/// <summary>
	/// Whether the user has rated the app.
	/// </summary>
	public bool IsAppRated
	{
		get { return SaveManager.Instance.Load( IS_APP_RATED_SAVE_KEY, false ); }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Sets the store id of the app.
	/// </summary>
	public void InitializeAppId( string appId )
	{
		m_AppId = appId ?? string.Empty;
	}

	/// <summary>
	/// Opens the rate popup if it may be shown now.
	/// </summary>
	/// <returns>Whether the popup is opening.</returns>
	public bool TriggerPopup()
	{
		if ( IsAppRated || IsRemindLaterPending() )
		{
			return false;
		}

		if ( BudgeInternetReachability.IsInstanceNull || !BudgeInternetReachability.Instance.IsInternetReachable )
		{
			return false;
		}

		return FlowManager.Instance.TriggerAction( RATE_THIS_APP_ACTION_KEY );
	}

	/// <summary>
	/// The user chose to rate (after the age gate): the app counts as rated and its store page opens.
	/// </summary>
	public void HandleRateItPressed()
	{
		SaveManager.Instance.Save( IS_APP_RATED_SAVE_KEY, true );
		SaveManager.Instance.Remove( REMIND_LATER_SAVE_KEY );

		Application.OpenURL( string.Format( STORE_URL_FORMAT, m_AppId ) );
	}

	/// <summary>
	/// The user asked to be reminded later.
	/// </summary>
	public void HandleRemindLaterPressed()
	{
		SaveManager.Instance.Save( REMIND_LATER_SAVE_KEY, DateTime.UtcNow.ToString( "o", CultureInfo.InvariantCulture ) );
	}

	#endregion

	#region Private methods

	private bool IsRemindLaterPending()
	{
		string remindLater = SaveManager.Instance.Load( REMIND_LATER_SAVE_KEY, string.Empty );
		DateTime remindLaterDate;
		if ( string.IsNullOrEmpty( remindLater ) || !DateTime.TryParse( remindLater, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out remindLaterDate ) )
		{
			return false;
		}
		return ( DateTime.UtcNow - remindLaterDate ).TotalDays < REMIND_LATER_DAYS;
	}

	#endregion
}
