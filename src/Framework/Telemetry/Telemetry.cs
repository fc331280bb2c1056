/*
 * Turns gameplay, tutorial, store and creativity-lab moments into analytics events sent through
 * AlraRa.LogEvent. Callers can call a named method directly or go through SendTelemetryEvent.
 * SendTelemetryEvent matches an eCustomTelemetryEvents value and a list of string arguments to one
 * of those methods, and logs a warning when the argument count is wrong. Every event method puts
 * its arguments into a new string dictionary tagged custom=True and logs the base event name. All
 * of them except Purchase then log the same dictionary a second time, with a .Paid or .Trial
 * suffix on the name. The suffix is chosen at call time by whether the in-app store reports any
 * purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Telemetry
{
    /// <summary>
    /// Format string that joins two values with an underscore through string.Format; for example,
    /// "Map" and "2" give "Map_2".
    /// </summary>
    public const string TWO_WORD_FORMAT = "{0}_{1}";

    /// <summary>
    /// Selects an event for SendTelemetryEvent, and each member needs a matching case there or
    /// every call with it ends in the parameter warning. Member names differ from the logged event
    /// names: TREAT_FTUX_COMPLETED, for instance, is logged as "TreatBuildingFTUX".
    /// </summary>
    public enum eCustomTelemetryEvents
    {
        ZONE_SELECTED
        ,LEVEL_COMPLETED
        ,LEVEL_STARTED
        ,LEVEL_FAILED
        ,GIFT_OPENED
        ,TREAT_FTUX_COMPLETED
        ,STAR_METER_FTUX_COMPLETED
        ,MACHINE_FTUX_COMPLETED
        ,TRASH_FTUX_COMPLETED
        ,FREE_ACTIVITIES_COMPLETED
        ,ENTIRE_GAME_COMPLETED
        ,ENTIRE_GAME_COMPLETED_ALL_STARS
        ,PAUSE_BUTTON_TAPPED
        ,FIRST_MONUMENT_APPEARS
        ,MONUMENT_RAISED
        ,MAP_COMPLETED
        ,MAP_COMPLETED_ALL_STARS
        ,STORE_ENTRY
        ,PURCHASE_ENTRY
        ,PURCHASE
        ,TREASURE_CHEST_OPENED

        ,CREATIVITY_LAB_FTUX_COMPLETED
        ,CREATIVITY_LAB_ENTERED
        ,CREATIVITY_LAB_ENTERED_NOTIFICATION
        ,CREATIVITY_LAB_CREATIONS
    }

    public static bool GeneratorVersion3 = true;

    /// <summary>
    /// Reports only through the Unity console; the mismatched event is dropped, not sent with
    /// partial parameters.
    /// </summary>
    private static void DisplayParameterWarningMessage(eCustomTelemetryEvents customTelemetryEvent)
    {
        Debug.LogWarning("Wrong number of parameters for the telemetry call on event " + customTelemetryEvent + ".");
    }
    /// <summary>
    /// Dispatches on the enum value and requires the exact argument count that the target method
    /// takes. A match calls the method and returns; anything else breaks out of the switch to the
    /// warning. For example, LEVEL_COMPLETED with the single argument "Level1" has Length 1, not 2,
    /// so nothing is logged and the warning names LEVEL_COMPLETED. Arguments are passed by
    /// position, so their order must follow the target method's parameter order.
    /// </summary>
    public static void SendTelemetryEvent(eCustomTelemetryEvents customTelemetryEvent, params string[] strings)
    {
        switch (customTelemetryEvent)
        {
            case eCustomTelemetryEvents.ZONE_SELECTED:
                // Passing two strings here, or none, skips the call and falls through to the
                // warning below.
                if (strings.Length == 1) {ZoneSelected(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.LEVEL_COMPLETED:
                // strings[0] becomes levelName and strings[1] becomes starsReceived; the star
                // count travels as text, so callers convert it before dispatch.
                if (strings.Length == 2) {LevelCompleted(strings[0],strings[1]); return;}
                break;
            case eCustomTelemetryEvents.LEVEL_STARTED:
                if (strings.Length == 1) {LevelStarted(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.LEVEL_FAILED:
                if (strings.Length == 2) {LevelFailed(strings[0], strings[1]); return;}
                break;
            case eCustomTelemetryEvents.GIFT_OPENED:
                if (strings.Length == 2) {GiftOpened(strings[0], strings[1]); return;}
                break;
            case eCustomTelemetryEvents.TREAT_FTUX_COMPLETED:
                // Zero-argument events accept either a null array or an empty one, and a call with
                // no extra arguments gives the empty array through params. Passing any argument
                // here counts as a mismatch.
                if (strings == null || strings.Length == 0) {TreatBuildingFTUX(); return;}
                break;
            case eCustomTelemetryEvents.STAR_METER_FTUX_COMPLETED:
                if (strings == null || strings.Length == 0) {StarMeterFTUX(); return;}
                break;
            case eCustomTelemetryEvents.MACHINE_FTUX_COMPLETED:
                if (strings.Length == 1) {SpecialMachineFTUX(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.TRASH_FTUX_COMPLETED:
                if (strings == null || strings.Length == 0) {TrashFTUX(); return;}
                break;
            case eCustomTelemetryEvents.FREE_ACTIVITIES_COMPLETED:
                if (strings == null || strings.Length == 0) {FreeActivities_Completed(); return;}
                break;
            case eCustomTelemetryEvents.ENTIRE_GAME_COMPLETED:
                if (strings == null || strings.Length == 0) {EntireGame_Completed(); return;}
                break;
            case eCustomTelemetryEvents.ENTIRE_GAME_COMPLETED_ALL_STARS:
                if (strings == null || strings.Length == 0) {EntireGame_Completed_AllStars(); return;}
                break;
            case eCustomTelemetryEvents.PAUSE_BUTTON_TAPPED:
                if (strings.Length == 1) {PauseButtonTapped(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.FIRST_MONUMENT_APPEARS:
                if (strings.Length == 1) {FirstMonumentAppears(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.MONUMENT_RAISED:
                if (strings.Length == 1) {MonumentRaised(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.MAP_COMPLETED:
                if (strings.Length == 1) {MapCompleted(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.MAP_COMPLETED_ALL_STARS:
                if (strings.Length == 1) {MapCompleted_AllStars(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.STORE_ENTRY:
                if (strings.Length == 1) {StoreEntry(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.PURCHASE_ENTRY:
                if (strings.Length == 1) {PurchaseEntry(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.PURCHASE:
                if (strings.Length == 1) {Purchase(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.TREASURE_CHEST_OPENED:
                // Order matches TreasureChest_Opened: the gift first, then the map name.
                if (strings.Length == 2) {TreasureChest_Opened(strings[0], strings[1]); return;}
                break;
            case eCustomTelemetryEvents.CREATIVITY_LAB_FTUX_COMPLETED:
                if (strings == null || strings.Length == 0) {CreativityLabFTUX(); return;}
                break;
            case eCustomTelemetryEvents.CREATIVITY_LAB_ENTERED:
                if (strings.Length == 1) {CreativityLab_Entered(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.CREATIVITY_LAB_ENTERED_NOTIFICATION:
                if (strings.Length == 1) {CreativityLab_Entered_Notification(strings[0]); return;}
                break;
            case eCustomTelemetryEvents.CREATIVITY_LAB_CREATIONS:
                if (strings.Length == 1) {CreativityLab_Creations(strings[0]); return;}
                break;
        }
        // Reached only after a break: either the argument count did not match, or the value had no
        // case, as with an int cast to the enum outside its members.
        DisplayParameterWarningMessage(customTelemetryEvent);
    }
    
    /// <summary>
    /// Logs "ZoneSelected" with mapName, then logs it again as "ZoneSelected.Paid" or
    /// "ZoneSelected.Trial". Every event method below except Purchase repeats this three-step
    /// shape.
    /// </summary>
    public static void ZoneSelected(string mapName)
    {
        // A new dictionary is built on each call, so parameters do not carry over between events;
        // the same instance goes to both LogEvent calls.
        var eventParams = new Dictionary<string, string>();
        eventParams["mapName"] = mapName;
        // Every event carries custom=True alongside its own parameters.
        eventParams["custom"] = "True";
        AlraRa.LogEvent("ZoneSelected",eventParams);

        // The paid/trial split is decided when the event fires, by asking the store singleton
        // whether any product has been bought. These methods dereference
        // InAppStoreController.Instance on every call.
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("ZoneSelected.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("ZoneSelected.Trial",eventParams);
        }
    }
    /// <summary>
    /// Example: with levelName "Level1" and starsReceived "3" for a user with no purchases, this
    /// logs "LevelCompleted" and then "LevelCompleted.Trial", both with {levelName: Level1,
    /// starsReceived: 3, custom: True}.
    /// </summary>
    public static void LevelCompleted(string levelName, string starsReceived)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["levelName"] = levelName;
        eventParams["starsReceived"] = starsReceived;
        eventParams["custom"] = "True";
        AlraRa.LogEvent("LevelCompleted",eventParams);

        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("LevelCompleted.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("LevelCompleted.Trial",eventParams);
        }
    }
    
    /// <summary>
    /// Carries only levelName, under the same key that LevelCompleted and LevelFailed use.
    /// </summary>
    public static void LevelStarted(string levelName)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["levelName"] = levelName;
        eventParams["custom"] = "True";
        AlraRa.LogEvent("LevelStarted",eventParams);

        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("LevelStarted.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("LevelStarted.Trial",eventParams);
        }
    }

    /// <summary>
    /// option is stored as given under the "option" key, the same key PauseButtonTapped uses.
    /// </summary>
    public static void LevelFailed(string levelName, string option)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["levelName"] = levelName;
        eventParams["option"] = option;
        eventParams["custom"] = "True";

        AlraRa.LogEvent ("LevelFailed",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent ("LevelFailed.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent ("LevelFailed.Trial",eventParams);
        }
    }
    
    /// <summary>
    /// giftReceived comes first in the parameter list and SendTelemetryEvent passes strings[0] into
    /// it, so a swapped call records the map as the gift.
    /// </summary>
    public static void GiftOpened(string giftReceived, string mapName)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["giftReceived"] = giftReceived;
        eventParams["mapName"] = mapName;
        eventParams["custom"] = "True";

        AlraRa.LogEvent("GiftOpened",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("GiftOpened.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("GiftOpened.Trial",eventParams);
        }
    }

    /// <summary>
    /// Has no parameters of its own, so the dictionary holds only custom=True; it is dispatched
    /// from TREAT_FTUX_COMPLETED.
    /// </summary>
    public static void TreatBuildingFTUX()
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["custom"] = "True";

        AlraRa.LogEvent("TreatBuildingFTUX",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("TreatBuildingFTUX.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("TreatBuildingFTUX.Trial",eventParams);
        }
    }
    
    /// <summary>
    /// Parameterless like TreatBuildingFTUX; logs "StarMeterFTUX" and one suffixed copy.
    /// </summary>
    public static void StarMeterFTUX()
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["custom"] = "True";

        AlraRa.LogEvent("StarMeterFTUX",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("StarMeterFTUX.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("StarMeterFTUX.Trial",eventParams);
        }
    }

    /// <summary>
    /// machine is the only parameter; it is dispatched from MACHINE_FTUX_COMPLETED with exactly one
    /// string.
    /// </summary>
    public static void SpecialMachineFTUX(string machine)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["machine"] = machine;
        eventParams["custom"] = "True";

        AlraRa.LogEvent("SpecialMachineFTUX",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("SpecialMachineFTUX.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("SpecialMachineFTUX.Trial",eventParams);
        }
    }

    /// <summary>
    /// Parameterless; the logged name "TrashFTUX" drops the _COMPLETED part that the enum member
    /// carries.
    /// </summary>
    public static void TrashFTUX()
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["custom"] = "True";

        AlraRa.LogEvent("TrashFTUX",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("TrashFTUX.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("TrashFTUX.Trial",eventParams);
        }
    }

    /// <summary>
    /// Parameterless; the underscore in the name stays in the logged event, giving
    /// "FreeActivities_Completed.Paid" or "FreeActivities_Completed.Trial".
    /// </summary>
    public static void FreeActivities_Completed()
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["custom"] = "True";

        AlraRa.LogEvent("FreeActivities_Completed",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("FreeActivities_Completed.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("FreeActivities_Completed.Trial",eventParams);
        }
    }

    /// <summary>
    /// Parameterless, and logged separately from EntireGame_Completed_AllStars, so a caller that
    /// wants both events calls both methods.
    /// </summary>
    public static void EntireGame_Completed()
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["custom"] = "True";

        AlraRa.LogEvent("EntireGame_Completed",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("EntireGame_Completed.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("EntireGame_Completed.Trial",eventParams);
        }
    }
    
    public static void EntireGame_Completed_AllStars()
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["custom"] = "True";

        AlraRa.LogEvent("EntireGame_Completed_AllStars",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("EntireGame_Completed_AllStars.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("EntireGame_Completed_AllStars.Trial",eventParams);
        }
    }

		/// <summary>
		/// option is the single parameter; through SendTelemetryEvent it must arrive as the only
		/// string.
		/// </summary>
		public static void PauseButtonTapped(string option)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["option"] = option;
        eventParams["custom"] = "True";

		    AlraRa.LogEvent("PauseButtonTapped",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("PauseButtonTapped.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("PauseButtonTapped.Trial",eventParams);
        }
		}

		/// <summary>
		/// Records levelName under the same key that the level events use.
		/// </summary>
		public static void FirstMonumentAppears(string levelName)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["levelName"] = levelName;
        eventParams["custom"] = "True";

		    AlraRa.LogEvent("FirstMonumentAppears",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("FirstMonumentAppears.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("FirstMonumentAppears.Trial",eventParams);
        }
		}

		public static void MonumentRaised(string levelName)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["levelName"] = levelName;
        eventParams["custom"] = "True";

		    AlraRa.LogEvent("MonumentRaised",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("MonumentRaised.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("MonumentRaised.Trial",eventParams);
        }
		}

		/// <summary>
		/// mapName uses the same key as ZoneSelected and GiftOpened.
		/// </summary>
		public static void MapCompleted(string mapName)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["mapName"] = mapName;
        eventParams["custom"] = "True";

		    AlraRa.LogEvent("MapCompleted",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("MapCompleted.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("MapCompleted.Trial",eventParams);
        }
		}
		
		/// <summary>
		/// A separate event from MapCompleted; neither method logs the other.
		/// </summary>
		public static void MapCompleted_AllStars(string mapName)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["mapName"] = mapName;
        eventParams["custom"] = "True";

		    AlraRa.LogEvent("MapCompleted_AllStars",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("MapCompleted_AllStars.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("MapCompleted_AllStars.Trial",eventParams);
        }
		}

		/// <summary>
		/// location is written under "location", the key shared with PurchaseEntry and the two
		/// creativity-lab entry methods.
		/// </summary>
		public static void StoreEntry(string location)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["location"] = location;
        eventParams["custom"] = "True";

		    AlraRa.LogEvent("StoreEntry",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("StoreEntry.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("StoreEntry.Trial",eventParams);
        }
		}
		
		public static void PurchaseEntry(string location)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["location"] = location;
        eventParams["custom"] = "True";

		    AlraRa.LogEvent("PurchaseEntry",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("PurchaseEntry.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("PurchaseEntry.Trial",eventParams);
        }
		}

		/// <summary>
		/// The only method that logs a single event: it sends no .Paid or .Trial copy and does not
		/// query the store.
		/// </summary>
		public static void Purchase(string pack)
		{
        var eventParams = new Dictionary<string, string>();
        eventParams["pack"] = pack;
        eventParams["custom"] = "True";

				//don't differentiate between trial and paid, since a user may get both...
        AlraRa.LogEvent("Purchase",eventParams);
		}

		/// <summary>
		/// Same parameters and key names as GiftOpened, logged under "TreasureChest_Opened".
		/// </summary>
		public static void TreasureChest_Opened(string giftReceived, string mapName)
		{
		    var eventParams = new Dictionary<string, string>();
        eventParams["giftReceived"] = giftReceived;
        eventParams["mapName"] = mapName;
        eventParams["custom"] = "True";

				AlraRa.LogEvent("TreasureChest_Opened",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("TreasureChest_Opened.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("TreasureChest_Opened.Trial",eventParams);
        }
		}

    /// <summary>
    /// Parameterless; dispatched from CREATIVITY_LAB_FTUX_COMPLETED.
    /// </summary>
    public static void CreativityLabFTUX()
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["custom"] = "True";

        AlraRa.LogEvent("CreativityLabFTUX",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("CreativityLabFTUX.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("CreativityLabFTUX.Trial",eventParams);
        }
    }

    public static void CreativityLab_Entered(string location)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["location"] = location;
        eventParams["custom"] = "True";

        AlraRa.LogEvent("CreativityLab_Entered",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("CreativityLab_Entered.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("CreativityLab_Entered.Trial",eventParams);
        }
    }

    /// <summary>
    /// Takes the same location parameter as CreativityLab_Entered but uses a distinct event name,
    /// so the two entry paths are counted apart.
    /// </summary>
    public static void CreativityLab_Entered_Notification(string location)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["location"] = location;
        eventParams["custom"] = "True";

        AlraRa.LogEvent("CreativityLab_Entered_Notification",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("CreativityLab_Entered_Notification.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("CreativityLab_Entered_Notification.Trial",eventParams);
        }
    }

    /// <summary>
    /// treatsCreated is a string, so the caller converts a count first; for example, "4" is logged
    /// as {treatsCreated: 4, custom: True}.
    /// </summary>
    public static void CreativityLab_Creations(string treatsCreated)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams["treatsCreated"] = treatsCreated;
        eventParams["custom"] = "True";

        AlraRa.LogEvent("CreativityLab_Creations",eventParams);
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            AlraRa.LogEvent("CreativityLab_Creations.Paid",eventParams);
        }
        else
        {
            AlraRa.LogEvent("CreativityLab_Creations.Trial",eventParams);
        }
    }
}
