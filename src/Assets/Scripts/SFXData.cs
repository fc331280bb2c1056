/// <summary>
/// Holds a flat table of string constants, one per sound name, so code can refer to a sound through
/// a compile-checked field instead of retyping the string. The class is static and has only const
/// fields, so it keeps no state and needs no call order. The compiler copies each value into every
/// place that reads it, so a changed value takes effect only where the using code is recompiled.
/// Every value starts with SSCICI_ followed by a group prefix such as IG, Lab, MM, PO, RM or TA,
/// and the fields are sorted by identifier in ordinal order. Most identifiers equal their values
/// character for character; the exceptions are noted where they occur.
/// </summary>
public static class SFXData
{
    /// <summary>
    /// Some sounds come as a base name plus a Fast variant, as here and for FroYo, MilkShake,
    /// Smoothie, SnowCone and SoftServe; the two are separate strings, and nothing in this class
    /// picks between them.
    /// </summary>
    public const string SSCICI_IG_BananaPeeler = "SSCICI_IG_BananaPeeler";

    public const string SSCICI_IG_BananaPeelerFast = "SSCICI_IG_BananaPeelerFast";

    /// <summary>
    /// Berrykin is spelled with a y here and in BerrykinEat, but the RM entries spell it Berrikin;
    /// each value keeps its own spelling, so the two groups do not share a string.
    /// </summary>
    public const string SSCICI_IG_BerrykinNope = "SSCICI_IG_BerrykinNope";

    public const string SSCICI_IG_BowlPlaced = "SSCICI_IG_BowlPlaced";

    public const string SSCICI_IG_Cream = "SSCICI_IG_Cream";

    public const string SSCICI_IG_Cup = "SSCICI_IG_Cup";

    public const string SSCICI_IG_FingerSnap = "SSCICI_IG_FingerSnap";

    public const string SSCICI_IG_FroYo = "SSCICI_IG_FroYo";

    public const string SSCICI_IG_FroYoFast = "SSCICI_IG_FroYoFast";

    public const string SSCICI_IG_GlassPlaced = "SSCICI_IG_GlassPlaced";

    public const string SSCICI_IG_HeartLoss = "SSCICI_IG_HeartLoss";

    /// <summary>
    /// Numbered members with one stem, like HeartToMeter_1 to _3 here, are independent constants;
    /// the class holds no array or count for them, so adding a fourth means adding a new field.
    /// </summary>
    public const string SSCICI_IG_HeartToMeter_1 = "SSCICI_IG_HeartToMeter_1";

    public const string SSCICI_IG_HeartToMeter_2 = "SSCICI_IG_HeartToMeter_2";

    public const string SSCICI_IG_HeartToMeter_3 = "SSCICI_IG_HeartToMeter_3";

    public const string SSCICI_IG_IceCubes = "SSCICI_IG_IceCubes";

    public const string SSCICI_IG_ItemReady = "SSCICI_IG_ItemReady";

    public const string SSCICI_IG_ItemToItem = "SSCICI_IG_ItemToItem";

    public const string SSCICI_IG_ItemToTable = "SSCICI_IG_ItemToTable";

    /// <summary>
    /// MeterFill_LOOP carries a LOOP suffix but, unlike the START, LOOP and END sets further down,
    /// has no matching START or END field.
    /// </summary>
    public const string SSCICI_IG_MeterFill_LOOP = "SSCICI_IG_MeterFill_LOOP";

    public const string SSCICI_IG_MeterStar = "SSCICI_IG_MeterStar";

    public const string SSCICI_IG_MilkPoured = "SSCICI_IG_MilkPoured";

    public const string SSCICI_IG_MilkShake = "SSCICI_IG_MilkShake";

    public const string SSCICI_IG_MilkShakeFast = "SSCICI_IG_MilkShakeFast";

    public const string SSCICI_IG_NewTruckItem = "SSCICI_IG_NewTruckItem";

    /// <summary>
    /// The Oder members keep that spelling in both identifier and value, and OderGivenSC sorts
    /// ahead of OderGiven_1 because in ordinal order S comes before the underscore.
    /// </summary>
    public const string SSCICI_IG_OderGivenSC = "SSCICI_IG_OderGivenSC";

    public const string SSCICI_IG_OderGiven_1 = "SSCICI_IG_OderGiven_1";

    public const string SSCICI_IG_OderGiven_2 = "SSCICI_IG_OderGiven_2";

    public const string SSCICI_IG_OderGiven_3 = "SSCICI_IG_OderGiven_3";

    public const string SSCICI_IG_OderToTrash = "SSCICI_IG_OderToTrash";

    public const string SSCICI_IG_SCNope = "SSCICI_IG_SCNope";

    public const string SSCICI_IG_SauceOn = "SSCICI_IG_SauceOn";

    public const string SSCICI_IG_Smoothie = "SSCICI_IG_Smoothie";

    public const string SSCICI_IG_SmoothieFast = "SSCICI_IG_SmoothieFast";

    public const string SSCICI_IG_SnowCone = "SSCICI_IG_SnowCone";

    public const string SSCICI_IG_SnowConeFast = "SSCICI_IG_SnowConeFast";

    public const string SSCICI_IG_SoftServe = "SSCICI_IG_SoftServe";

    public const string SSCICI_IG_SoftServeFast = "SSCICI_IG_SoftServeFast";

    public const string SSCICI_IG_SpecialConfetti = "SSCICI_IG_SpecialConfetti";

    public const string SSCICI_IG_SpecialRoll = "SSCICI_IG_SpecialRoll";

    public const string SSCICI_IG_ToppingOn = "SSCICI_IG_ToppingOn";

    public const string SSCICI_IG_WishIN = "SSCICI_IG_WishIN";

    public const string SSCICI_IG_Yogurt = "SSCICI_IG_Yogurt";

    /// <summary>
    /// Here the value differs from the identifier: the value has a space where the identifier has
    /// an underscore, giving the string with Payoff Activity, so comparing against the identifier's
    /// text instead of reading the field would not match.
    /// </summary>
    public const string SSCICI_Jingle_Payoff_Activity = "SSCICI_Jingle_Payoff Activity";

    /// <summary>
    /// Two spaces become underscores here, one in Payoff Activity and one in Zero Star, while the
    /// underscore before Zero is already in the value.
    /// </summary>
    public const string SSCICI_Jingle_Payoff_Activity_Zero_Star = "SSCICI_Jingle_Payoff Activity_Zero Star";

    /// <summary>
    /// The apostrophe in the value cannot appear in an identifier, so it also becomes an
    /// underscore, giving Plane_s_Gift for Plane's Gift.
    /// </summary>
    public const string SSCICI_Jingle_Plane_s_Gift = "SSCICI_Jingle_Plane's Gift";

    public const string SSCICI_Jingle_UltimatePayoff = "SSCICI_Jingle_UltimatePayoff";

    /// <summary>
    /// The Lab group has numbered Confetti members and paired IN/OUT, Open/Close and Down/Pull
    /// names, but no START, LOOP or END members.
    /// </summary>
    public const string SSCICI_Lab_BKWalksIN = "SSCICI_Lab_BKWalksIN";

    public const string SSCICI_Lab_BKWalksOUT = "SSCICI_Lab_BKWalksOUT";

    public const string SSCICI_Lab_Belt = "SSCICI_Lab_Belt";

    public const string SSCICI_Lab_BerrykinEat = "SSCICI_Lab_BerrykinEat";

    public const string SSCICI_Lab_Confetti_1 = "SSCICI_Lab_Confetti_1";

    public const string SSCICI_Lab_Confetti_2 = "SSCICI_Lab_Confetti_2";

    public const string SSCICI_Lab_Confetti_3 = "SSCICI_Lab_Confetti_3";

    public const string SSCICI_Lab_ItemOnPlate = "SSCICI_Lab_ItemOnPlate";

    public const string SSCICI_Lab_ItemSelect = "SSCICI_Lab_ItemSelect";

    public const string SSCICI_Lab_RopeDown = "SSCICI_Lab_RopeDown";

    public const string SSCICI_Lab_RopePull = "SSCICI_Lab_RopePull";

    public const string SSCICI_Lab_TrayClose = "SSCICI_Lab_TrayClose";

    public const string SSCICI_Lab_TrayOpen = "SSCICI_Lab_TrayOpen";

    public const string SSCICI_Lab_Whistle = "SSCICI_Lab_Whistle";

    /// <summary>
    /// Names ending in _START, _LOOP and _END come in sets of three with the same stem, like the
    /// CloudyAMB set here; because the fields are sorted, each set appears as END, LOOP, START.
    /// </summary>
    public const string SSCICI_MM_CloudyAMB_END = "SSCICI_MM_CloudyAMB_END";

    public const string SSCICI_MM_CloudyAMB_LOOP = "SSCICI_MM_CloudyAMB_LOOP";

    public const string SSCICI_MM_CloudyAMB_START = "SSCICI_MM_CloudyAMB_START";

    public const string SSCICI_MM_Fireworks = "SSCICI_MM_Fireworks";

    public const string SSCICI_MM_NewBuilding = "SSCICI_MM_NewBuilding";

    public const string SSCICI_MM_Plane = "SSCICI_MM_Plane";

    public const string SSCICI_MM_PlayTap = "SSCICI_MM_PlayTap";

    public const string SSCICI_MM_RainyAMB_END = "SSCICI_MM_RainyAMB_END";

    public const string SSCICI_MM_RainyAMB_LOOP = "SSCICI_MM_RainyAMB_LOOP";

    public const string SSCICI_MM_RainyAMB_START = "SSCICI_MM_RainyAMB_START";

    public const string SSCICI_MM_SunnyAMB_END = "SSCICI_MM_SunnyAMB_END";

    public const string SSCICI_MM_SunnyAMB_LOOP = "SSCICI_MM_SunnyAMB_LOOP";

    public const string SSCICI_MM_SunnyAMB_START = "SSCICI_MM_SunnyAMB_START";

    /// <summary>
    /// Confettis here, with a trailing s, is a separate string from the Lab group's Confetti_1 to
    /// _3.
    /// </summary>
    public const string SSCICI_PO_Confettis = "SSCICI_PO_Confettis";

    public const string SSCICI_PO_GreyStars = "SSCICI_PO_GreyStars";

    public const string SSCICI_PO_PannelIN = "SSCICI_PO_PannelIN";

    /// <summary>
    /// StarsEarned_1 to _3 are unrelated to StarMeter_1 to _3 and StarOn_1 to _3 in the RM group;
    /// the class gives the three sets no shared index.
    /// </summary>
    public const string SSCICI_PO_StarsEarned_1 = "SSCICI_PO_StarsEarned_1";

    public const string SSCICI_PO_StarsEarned_2 = "SSCICI_PO_StarsEarned_2";

    public const string SSCICI_PO_StarsEarned_3 = "SSCICI_PO_StarsEarned_3";

    public const string SSCICI_RM_BB_AMB_END = "SSCICI_RM_BB_AMB_END";

    public const string SSCICI_RM_BB_AMB_LOOP = "SSCICI_RM_BB_AMB_LOOP";

    public const string SSCICI_RM_BB_AMB_START = "SSCICI_RM_BB_AMB_START";

    public const string SSCICI_RM_CH_AMB_END = "SSCICI_RM_CH_AMB_END";

    public const string SSCICI_RM_CH_AMB_LOOP = "SSCICI_RM_CH_AMB_LOOP";

    public const string SSCICI_RM_CH_AMB_START = "SSCICI_RM_CH_AMB_START";

    public const string SSCICI_RM_ChestOpen = "SSCICI_RM_ChestOpen";

    public const string SSCICI_RM_DriveTo_END = "SSCICI_RM_DriveTo_END";

    public const string SSCICI_RM_DriveTo_LOOP = "SSCICI_RM_DriveTo_LOOP";

    public const string SSCICI_RM_DriveTo_START = "SSCICI_RM_DriveTo_START";

    public const string SSCICI_RM_GiftReveal = "SSCICI_RM_GiftReveal";

    public const string SSCICI_RM_GiftTap_1 = "SSCICI_RM_GiftTap_1";

    public const string SSCICI_RM_GiftTap_2 = "SSCICI_RM_GiftTap_2";

    public const string SSCICI_RM_ItemToCharacter = "SSCICI_RM_ItemToCharacter";

    public const string SSCICI_RM_LM_AMB_END = "SSCICI_RM_LM_AMB_END";

    public const string SSCICI_RM_LM_AMB_LOOP = "SSCICI_RM_LM_AMB_LOOP";

    public const string SSCICI_RM_LM_AMB_START = "SSCICI_RM_LM_AMB_START";

    public const string SSCICI_RM_LabBerrikinIn = "SSCICI_RM_LabBerrikinIn";

    public const string SSCICI_RM_LabBerrikinOut = "SSCICI_RM_LabBerrikinOut";

    public const string SSCICI_RM_LabButtonIN = "SSCICI_RM_LabButtonIN";

    public const string SSCICI_RM_LabButtonSparkles = "SSCICI_RM_LabButtonSparkles";

    /// <summary>
    /// MapPopulate runs from _1 to _5, the longest numbered set in the table.
    /// </summary>
    public const string SSCICI_RM_MapPopulate_1 = "SSCICI_RM_MapPopulate_1";

    public const string SSCICI_RM_MapPopulate_2 = "SSCICI_RM_MapPopulate_2";

    public const string SSCICI_RM_MapPopulate_3 = "SSCICI_RM_MapPopulate_3";

    public const string SSCICI_RM_MapPopulate_4 = "SSCICI_RM_MapPopulate_4";

    public const string SSCICI_RM_MapPopulate_5 = "SSCICI_RM_MapPopulate_5";

    public const string SSCICI_RM_NewLocationButton = "SSCICI_RM_NewLocationButton";

    public const string SSCICI_RM_NewLocationStars = "SSCICI_RM_NewLocationStars";

    public const string SSCICI_RM_OR_AMB_END = "SSCICI_RM_OR_AMB_END";

    public const string SSCICI_RM_OR_AMB_LOOP = "SSCICI_RM_OR_AMB_LOOP";

    public const string SSCICI_RM_OR_AMB_START = "SSCICI_RM_OR_AMB_START";

    public const string SSCICI_RM_OldBuildingDown = "SSCICI_RM_OldBuildingDown";

    public const string SSCICI_RM_PathReveal_END = "SSCICI_RM_PathReveal_END";

    public const string SSCICI_RM_PathReveal_LOOP = "SSCICI_RM_PathReveal_LOOP";

    public const string SSCICI_RM_PathReveal_START = "SSCICI_RM_PathReveal_START";

    public const string SSCICI_RM_Plane = "SSCICI_RM_Plane";

    public const string SSCICI_RM_RB_AMB_END = "SSCICI_RM_RB_AMB_END";

    public const string SSCICI_RM_RB_AMB_LOOP = "SSCICI_RM_RB_AMB_LOOP";

    public const string SSCICI_RM_RB_AMB_START = "SSCICI_RM_RB_AMB_START";

    /// <summary>
    /// RainState uses the same START, LOOP and END suffixes as the ambient sets but has no AMB in
    /// its stem, as do DriveTo, PathReveal and TruckBackup.
    /// </summary>
    public const string SSCICI_RM_RainState_END = "SSCICI_RM_RainState_END";

    public const string SSCICI_RM_RainState_LOOP = "SSCICI_RM_RainState_LOOP";

    public const string SSCICI_RM_RainState_START = "SSCICI_RM_RainState_START";

    public const string SSCICI_RM_SSC_AMB_END = "SSCICI_RM_SSC_AMB_END";

    public const string SSCICI_RM_SSC_AMB_LOOP = "SSCICI_RM_SSC_AMB_LOOP";

    public const string SSCICI_RM_SSC_AMB_START = "SSCICI_RM_SSC_AMB_START";

    public const string SSCICI_RM_SparkleSaturate = "SSCICI_RM_SparkleSaturate";

    public const string SSCICI_RM_StarMeter_1 = "SSCICI_RM_StarMeter_1";

    public const string SSCICI_RM_StarMeter_2 = "SSCICI_RM_StarMeter_2";

    public const string SSCICI_RM_StarMeter_3 = "SSCICI_RM_StarMeter_3";

    public const string SSCICI_RM_StarOn_1 = "SSCICI_RM_StarOn_1";

    public const string SSCICI_RM_StarOn_2 = "SSCICI_RM_StarOn_2";

    public const string SSCICI_RM_StarOn_3 = "SSCICI_RM_StarOn_3";

    public const string SSCICI_RM_TruckBackup_END = "SSCICI_RM_TruckBackup_END";

    public const string SSCICI_RM_TruckBackup_LOOP = "SSCICI_RM_TruckBackup_LOOP";

    public const string SSCICI_RM_TruckBackup_START = "SSCICI_RM_TruckBackup_START";

    public const string SSCICI_RM_TruckUpgrade = "SSCICI_RM_TruckUpgrade";

    /// <summary>
    /// Stinger values contain spaces that the identifiers replace with underscores, so Cool Breeze
    /// Coastline becomes Cool_Breeze_Coastline; the underscore before Synth is already in the
    /// value.
    /// </summary>
    public const string SSCICI_Stinger_Cool_Breeze_Coastline_Synth = "SSCICI_Stinger_Cool Breeze Coastline_Synth";

    public const string SSCICI_Stinger_Jungle_Berry_Bongos = "SSCICI_Stinger_Jungle Berry_Bongos";

    public const string SSCICI_Store_PurchaseSuccess = "SSCICI_Store_PurchaseSuccess";

    /// <summary>
    /// The TA group is a plain list of single names with no Fast, numbered, or START, LOOP and END
    /// variants.
    /// </summary>
    public const string SSCICI_TA_Aquarium = "SSCICI_TA_Aquarium";

    public const string SSCICI_TA_Balloons = "SSCICI_TA_Balloons";

    public const string SSCICI_TA_BannerTap = "SSCICI_TA_BannerTap";

    public const string SSCICI_TA_BobbleHead = "SSCICI_TA_BobbleHead";

    public const string SSCICI_TA_Cactus = "SSCICI_TA_Cactus";

    public const string SSCICI_TA_Dancer = "SSCICI_TA_Dancer";

    public const string SSCICI_TA_DancingFlower = "SSCICI_TA_DancingFlower";

    public const string SSCICI_TA_FlowerBanner = "SSCICI_TA_FlowerBanner";

    public const string SSCICI_TA_Lantern = "SSCICI_TA_Lantern";

    public const string SSCICI_TA_Lights = "SSCICI_TA_Lights";

    public const string SSCICI_TA_PlushToy = "SSCICI_TA_PlushToy";

    public const string SSCICI_TA_Radio = "SSCICI_TA_Radio";

    public const string SSCICI_TA_SnowGlobe = "SSCICI_TA_SnowGlobe";

    public const string SSCICI_TA_SnowMan = "SSCICI_TA_SnowMan";

    public const string SSCICI_TA_Speaker = "SSCICI_TA_Speaker";

    public const string SSCICI_TA_ToyTrain = "SSCICI_TA_ToyTrain";

    public const string SSCICI_Transition_In = "SSCICI_Transition_In";

    public const string SSCICI_Transition_Out = "SSCICI_Transition_Out";

    /// <summary>
    /// GenericBackButton sorts before GenericButton because, after Generic and B, the a comes
    /// before the u.
    /// </summary>
    public const string SSCICI_UI_GenericBackButton = "SSCICI_UI_GenericBackButton";

    public const string SSCICI_UI_GenericButton = "SSCICI_UI_GenericButton";
}
