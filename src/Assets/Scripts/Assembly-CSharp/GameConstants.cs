/*
 * Gathers the app's fixed settings in one place: Chartboost ad locations built from names,
 * identifiers and keys for app-store, social, analytics and licensing services, prefab paths and
 * location names for "more apps" buttons, and string keys for store products, popups and saved
 * flags. Each const is copied into the code that reads it when that code is compiled.
 */
using ChartboostSDK;

public class GameConstants
{
	/// <summary>
	/// These two are static but not readonly, so other code can replace them, and they are created
	/// when the class is first used, unlike the consts below.
	/// </summary>
	public static CBLocation CHARTBOOST_LAUNCH = CBLocation.locationFromName("SICI_Launch");

	public static CBLocation CHARTBOOST_MAIN_MENU = CBLocation.locationFromName("SICI_MainMenu");

	public const string DATA_SERVER_CLIENT_APP_NAME = "StrawberryIceCreamIsland";

	public const string APP_ID = "YOUR_GOOGLE_PLAY_APP_ID";

	public const string FACEBOOK_PUBLISH_ID = "YOUR_FACEBOOK_APP_ID";

	public const string FLURRY_KEY = "YOUR_FLURRY_API_KEY";

	public const string MAIN_MENU_MORE_APPS_BUTTON_PREFAB_PATH = "Prefabs/MoreApps/MainMenu_MoreAppsAnchor";

	/// <summary>
	/// Each location name is paired with the prefab path on the line after it.
	/// </summary>
	public const string PAUSE_MENU_MORE_APPS_LOCATION = "PauseMenu";

	public const string PAUSE_MENU_MORE_APPS_BUTTON_PREFAB_PATH = "Prefabs/MoreApps/PauseMenu_MoreAppsAnchor";

	public const string SUB_MAP_MORE_APPS_LOCATION = "SubMap";

	public const string SUB_MAP_MORE_APPS_BUTTON_PREFAB_PATH = "Prefabs/MoreApps/SubMap_MoreAppsAnchor";

	public const bool CHARTBOOST_SHOW_INTERSTITIALS = true;

	public const string ALL_PACKS = "UnlockAll";

	public const string STORE_PRODUCTS_XML_URL = "";

	public const string STORE_PRODUCT_KEY = "Product";

	public const string REMOVE_ADS_PACK = "RemoveAds";

	public const string STORE_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	public const string APPSTORE_APP_ID = "YOUR_APPSTORE_APP_ID";

	public const string PRIVACY_POLICY_URL = "https://www.studio.example/?p=privacy&hide_topbar=yes";

	public const string MESSAGE_BOX_POPUP_KEY = "";

	public const string MESSAGE_BOX_TEXT_KEY = "";

	public const string NO_BUTTON_KEY = "";

	public const string NO_BUTTON_MSG = "";

	public const string RESET_POPUP_KEY = "";

	public const string TITLE_MESSAGE_BOX_KEY = "";

	public const string YES_BUTTON_KEY = "";

	public const string YES_BUTTON_MSG = "";

	public const string YES_NO_MESSAGE_BOX_TEXT_KEY = "";

	public const string YES_NO_POPUP_KEY = "";

	public const string AGE_GATE_POPUP_KEY = "GO_TO_AGE_GATE";

	public const string PURCHASE_RESTRICTED_KEY = "STORE_IAP_DISABLED";

	public const string STORE_SEEN_KEY = "UserHasSeenStore";

	public const string PURCHASE_REMOVES_ADS_KEY = "PurchaseRemovesAds";
}
