/*
 * Declares the complete set of food item identifiers as static instances of a TypeSafeEnum
 * subclass, and groups them in lookup tables. GET_TYPE gives the broad category of most items,
 * WHIPPED_SAUCES_LIST picks out the whipped creams, and CHARACTER_FOOD_ITEMS lists the items tied
 * to each character. SafeCast turns an asset name into an identifier, falling back to NONE, while
 * the two implicit operators convert between identifiers and strings. Static readonly fields
 * initialize in text order, so the tables must stay below the item fields they reference.
 */
using TelraTia.Extensions;
using System.Collections.Generic;

/// <summary>
/// Every identifier is a static readonly instance declared below; the operators at the end convert
/// it to and from its string Value.
/// </summary>
public class eFoodItemId : TypeSafeEnum
{
    /// <summary>
    /// NONE appears in no table: SafeCast returns it when a name is not found, and indexing
    /// GET_TYPE with it throws KeyNotFoundException.
    /// </summary>
    public static readonly eFoodItemId NONE = new eFoodItemId();

    /** ICE_CREAM **/
    public static readonly eFoodItemId VANILLA_ICE_CREAM = new eFoodItemId();       // character 1
    /// <summary>
    /// All 24 flavours map to FLAVOUR in GET_TYPE, and the character numbers in the trailing
    /// comments follow the key order of CHARACTER_FOOD_ITEMS: 1 STRAWBERRY, 2 LEMON, 3 ORANGE, 4
    /// BLUEBERRY, 5 CHERRY, 6 RASPBERRY.
    /// </summary>
    public static readonly eFoodItemId STRAWBERRY_ICE_CREAM = new eFoodItemId();    // character 1
    public static readonly eFoodItemId CHOCOLATE_ICE_CREAM = new eFoodItemId();     // character 1
    public static readonly eFoodItemId GREEN_TEA_ICE_CREAM = new eFoodItemId();     // character 1
    public static readonly eFoodItemId BANANA_CHIP_ICE_CREAM = new eFoodItemId();   // character 2
    public static readonly eFoodItemId RASPBERRY_SWIRL_ICE_CREAM = new eFoodItemId();   // character 2
    public static readonly eFoodItemId CHOCOLATE_CHIP_COOKIE_DOUGH_ICE_CREAM = new eFoodItemId();   // character 2
    public static readonly eFoodItemId ROCKY_ROAD_ICE_CREAM = new eFoodItemId();    // character 2
    public static readonly eFoodItemId ORANGE_DREAMSICLE_ICE_CREAM = new eFoodItemId(); // character 3
    public static readonly eFoodItemId BUTTERSCOTCH_ICE_CREAM = new eFoodItemId();      // character 3
    public static readonly eFoodItemId RAINBOW_ICE_CREAM = new eFoodItemId();     // character 3
    public static readonly eFoodItemId CHOCOLATE_ORANGE_ICE_CREAM = new eFoodItemId();    // character 3
    public static readonly eFoodItemId BLUEBERRY_ICE_CREAM = new eFoodItemId();     // character 4
    public static readonly eFoodItemId BLACK_RASPBERRY_ICE_CREAM = new eFoodItemId();    // character 4
    public static readonly eFoodItemId CANDY_CANE_ICE_CREAM = new eFoodItemId();    // character 4
    public static readonly eFoodItemId BIRTHDAY_CAKE_ICE_CREAM = new eFoodItemId();    // character 4
    public static readonly eFoodItemId BENIIMO_ICE_CREAM = new eFoodItemId();     // character 5
    public static readonly eFoodItemId MINT_OREO_ICE_CREAM = new eFoodItemId();   // character 5
    public static readonly eFoodItemId NEOPOLITAN_ICE_CREAM = new eFoodItemId();   // character 5
    public static readonly eFoodItemId RED_VELVET_ICE_CREAM = new eFoodItemId();   // character 5
    public static readonly eFoodItemId VERY_BERRY_RASPBERRY_ICE_CREAM = new eFoodItemId();   // character 6
    public static readonly eFoodItemId MOON_MIST_ICE_CREAM = new eFoodItemId();   // character 6
    public static readonly eFoodItemId BUTTER_PECAN_ICE_CREAM = new eFoodItemId();   // character 6
    public static readonly eFoodItemId COTTON_CANDY_ICE_CREAM = new eFoodItemId();   // character 6
    /***********************/
    /** Whipped cream & sauce **/
    public static readonly eFoodItemId CHOCOLATE_SAUCE = new eFoodItemId();  // character 1
    /// <summary>
    /// All fifteen items in this section, including the whipped creams and juices, are typed SAUCE.
    /// Only characters 1 to 5 appear here, so the RASPBERRY list holds no SAUCE item.
    /// </summary>
    public static readonly eFoodItemId CARAMEL_SAUCE = new eFoodItemId();   // character 1
    public static readonly eFoodItemId STRAWBERRY_SAUCE = new eFoodItemId();  // character 1
    public static readonly eFoodItemId VANILLA_WHIPPED_CREAM = new eFoodItemId();  // character 2
    public static readonly eFoodItemId TROPICAL_FRUIT_WHIPPED_CREAM = new eFoodItemId(); // character 2
    public static readonly eFoodItemId CHOCOLATE_WHIPPED_CREAM = new eFoodItemId();   // character 2
    public static readonly eFoodItemId STRAWBERRY_WHIPPED_CREAM = new eFoodItemId();  // character 3
    public static readonly eFoodItemId KEY_LIME_WHIPPED_CREAM = new eFoodItemId();   // character 3
    public static readonly eFoodItemId PUMPKIN_SPICE_WHIPPED_CREAM = new eFoodItemId(); // character 3
    public static readonly eFoodItemId PINK_JUICE = new eFoodItemId();   // character 4
    public static readonly eFoodItemId GREEN_JUICE = new eFoodItemId();  // character 4
    public static readonly eFoodItemId BLUE_JUICE = new eFoodItemId();  // character 4
    public static readonly eFoodItemId GREEN_APPLE_SAUCE = new eFoodItemId();  // character 5
    public static readonly eFoodItemId WHITE_CHOCOLATE_SAUCE = new eFoodItemId();  // character 5
    public static readonly eFoodItemId HONEY_SAUCE = new eFoodItemId();   // character 5
    /***********************/
    /** TOPPING **/
    public static readonly eFoodItemId STRAWBERRIES = new eFoodItemId();
    /// <summary>
    /// Toppings carry no character comment, but CHARACTER_FOOD_ITEMS takes them four at a time in
    /// declaration order. STRAWBERRIES to CHOCOLATE_PRETZELS go to STRAWBERRY and STAR_SPRINKLES to
    /// PEANUT_BUTTER_CUPS go to RASPBERRY. UMBRELLAS and UMBRELLAS_2 are separate ids in the
    /// BLUEBERRY and CHERRY lists.
    /// </summary>
    public static readonly eFoodItemId CANDY_SPRINKLES = new eFoodItemId();
    public static readonly eFoodItemId WAFER_STICKS = new eFoodItemId();
    public static readonly eFoodItemId CHOCOLATE_PRETZELS = new eFoodItemId();
    public static readonly eFoodItemId CHERRIES = new eFoodItemId();
    public static readonly eFoodItemId PEANUTS = new eFoodItemId();
    public static readonly eFoodItemId BROWNIES = new eFoodItemId();
    public static readonly eFoodItemId MINI_EGGS = new eFoodItemId();
    public static readonly eFoodItemId M_AND_MS = new eFoodItemId();
    public static readonly eFoodItemId MARSHMALLOWS = new eFoodItemId();
    public static readonly eFoodItemId CARAMELS = new eFoodItemId();
    public static readonly eFoodItemId CHOCOLATE_CHIPS = new eFoodItemId();
    public static readonly eFoodItemId GUMMY_BEARS = new eFoodItemId();
    public static readonly eFoodItemId CANDY_CANES = new eFoodItemId();
    public static readonly eFoodItemId BLUEBERRIES = new eFoodItemId();
    public static readonly eFoodItemId UMBRELLAS = new eFoodItemId();
    public static readonly eFoodItemId LOLLIPOPS = new eFoodItemId();
    public static readonly eFoodItemId CHOCOLATE_BARS = new eFoodItemId();
    public static readonly eFoodItemId LICORICE = new eFoodItemId();
    public static readonly eFoodItemId UMBRELLAS_2 = new eFoodItemId();
    public static readonly eFoodItemId STAR_SPRINKLES = new eFoodItemId();
    public static readonly eFoodItemId TRAIL_MIX = new eFoodItemId();
    public static readonly eFoodItemId NERDS = new eFoodItemId();
    public static readonly eFoodItemId PEANUT_BUTTER_CUPS = new eFoodItemId();
    /***********************/
    /** FRUIT **/
    public static readonly eFoodItemId MANGO_SLICES = new eFoodItemId();
    /// <summary>
    /// All six fruits are typed FRUIT_SLICE. Mango, kiwi and raspberries belong to RASPBERRY, while
    /// banana, apple and watermelon belong to CHERRY.
    /// </summary>
    public static readonly eFoodItemId KIWI_SLICES = new eFoodItemId();
    public static readonly eFoodItemId RASPBERRIES = new eFoodItemId();
    public static readonly eFoodItemId BANANA_SLICES = new eFoodItemId();
    public static readonly eFoodItemId APPLE_SLICES = new eFoodItemId();
    public static readonly eFoodItemId WATERMELON_SLICES = new eFoodItemId();
    /*******/
    /** Respective Serving Portion **/
    public static readonly eFoodItemId REGULAR_CONE = new eFoodItemId();
    /// <summary>
    /// REGULAR_CONE through MILKSHAKE_GLASS have no GET_TYPE entry and sit in no character list.
    /// Reading GET_TYPE with one of them throws KeyNotFoundException, so code that may see these
    /// ids should use TryGetValue or ContainsKey.
    /// </summary>
    public static readonly eFoodItemId WAFFLE_CUP = new eFoodItemId();
    public static readonly eFoodItemId SNOW_CUP = new eFoodItemId();
    public static readonly eFoodItemId BANANA_SPLIT_CUP = new eFoodItemId();
    public static readonly eFoodItemId FRO_YO_CUP = new eFoodItemId();
    public static readonly eFoodItemId SMOOTHIE_GLASS = new eFoodItemId();
    public static readonly eFoodItemId MILKSHAKE_GLASS = new eFoodItemId();
    /// <summary>
    /// CRUSHED_ICE, SPLIT_BANANA and MILK each have a GET_TYPE category of their own name, and each
    /// is in exactly one character list: BLUEBERRY, LEMON and ORANGE respectively.
    /// </summary>
    public static readonly eFoodItemId CRUSHED_ICE = new eFoodItemId();
    public static readonly eFoodItemId SPLIT_BANANA = new eFoodItemId();
    public static readonly eFoodItemId MILK = new eFoodItemId();
    /// <summary>
    /// Plain YOGURT and the three YOGURT_ variants all map to the YOGURT type, but only the
    /// variants appear in a character list, that of RASPBERRY.
    /// </summary>
    public static readonly eFoodItemId YOGURT = new eFoodItemId();
    public static readonly eFoodItemId YOGURT_MANGO_SLICES = new eFoodItemId();
    public static readonly eFoodItemId YOGURT_KIWI_SLICES = new eFoodItemId();
    public static readonly eFoodItemId YOGURT_RASPBERRIES = new eFoodItemId();
    /*******/

    public static readonly Dictionary<eFoodItemId, eFoodItemType> GET_TYPE = new Dictionary<eFoodItemId, eFoodItemType>()
    {
        {VANILLA_ICE_CREAM, eFoodItemType.FLAVOUR },
        {STRAWBERRY_ICE_CREAM, eFoodItemType.FLAVOUR },
        {CHOCOLATE_ICE_CREAM, eFoodItemType.FLAVOUR },
        {GREEN_TEA_ICE_CREAM, eFoodItemType.FLAVOUR },
        {BANANA_CHIP_ICE_CREAM, eFoodItemType.FLAVOUR },
        {RASPBERRY_SWIRL_ICE_CREAM, eFoodItemType.FLAVOUR },
        {CHOCOLATE_CHIP_COOKIE_DOUGH_ICE_CREAM, eFoodItemType.FLAVOUR },
        {ROCKY_ROAD_ICE_CREAM, eFoodItemType.FLAVOUR },
        {ORANGE_DREAMSICLE_ICE_CREAM, eFoodItemType.FLAVOUR },
        {BUTTERSCOTCH_ICE_CREAM, eFoodItemType.FLAVOUR },
        {RAINBOW_ICE_CREAM, eFoodItemType.FLAVOUR },
        {CHOCOLATE_ORANGE_ICE_CREAM, eFoodItemType.FLAVOUR },
        {BLUEBERRY_ICE_CREAM, eFoodItemType.FLAVOUR },
        {BLACK_RASPBERRY_ICE_CREAM, eFoodItemType.FLAVOUR },
        {CANDY_CANE_ICE_CREAM, eFoodItemType.FLAVOUR },
        {BIRTHDAY_CAKE_ICE_CREAM, eFoodItemType.FLAVOUR },
        {BENIIMO_ICE_CREAM, eFoodItemType.FLAVOUR },
        {MINT_OREO_ICE_CREAM, eFoodItemType.FLAVOUR },
        {NEOPOLITAN_ICE_CREAM, eFoodItemType.FLAVOUR },
        {RED_VELVET_ICE_CREAM, eFoodItemType.FLAVOUR },
        {VERY_BERRY_RASPBERRY_ICE_CREAM, eFoodItemType.FLAVOUR },
        {MOON_MIST_ICE_CREAM, eFoodItemType.FLAVOUR },
        {BUTTER_PECAN_ICE_CREAM, eFoodItemType.FLAVOUR },
        {COTTON_CANDY_ICE_CREAM, eFoodItemType.FLAVOUR },
        {CHOCOLATE_SAUCE, eFoodItemType.SAUCE },
        {CARAMEL_SAUCE, eFoodItemType.SAUCE },
        {STRAWBERRY_SAUCE, eFoodItemType.SAUCE },
        {VANILLA_WHIPPED_CREAM, eFoodItemType.SAUCE },
        {TROPICAL_FRUIT_WHIPPED_CREAM, eFoodItemType.SAUCE },
        {CHOCOLATE_WHIPPED_CREAM, eFoodItemType.SAUCE },
        {STRAWBERRY_WHIPPED_CREAM, eFoodItemType.SAUCE },
        {KEY_LIME_WHIPPED_CREAM, eFoodItemType.SAUCE },
        {PUMPKIN_SPICE_WHIPPED_CREAM, eFoodItemType.SAUCE },
        {PINK_JUICE, eFoodItemType.SAUCE },
        {GREEN_JUICE, eFoodItemType.SAUCE },
        {BLUE_JUICE, eFoodItemType.SAUCE },
        {GREEN_APPLE_SAUCE, eFoodItemType.SAUCE },
        {WHITE_CHOCOLATE_SAUCE, eFoodItemType.SAUCE },
        {HONEY_SAUCE, eFoodItemType.SAUCE },
        {STRAWBERRIES, eFoodItemType.TOPPING },
        {CANDY_SPRINKLES, eFoodItemType.TOPPING },
        {WAFER_STICKS, eFoodItemType.TOPPING },
        {CHOCOLATE_PRETZELS, eFoodItemType.TOPPING },
        {CHERRIES, eFoodItemType.TOPPING },
        {PEANUTS, eFoodItemType.TOPPING },
        {BROWNIES, eFoodItemType.TOPPING },
        {MINI_EGGS, eFoodItemType.TOPPING },
        {M_AND_MS, eFoodItemType.TOPPING },
        {MARSHMALLOWS, eFoodItemType.TOPPING },
        {CARAMELS, eFoodItemType.TOPPING },
        {CHOCOLATE_CHIPS, eFoodItemType.TOPPING },
        {GUMMY_BEARS, eFoodItemType.TOPPING },
        {CANDY_CANES, eFoodItemType.TOPPING },
        {BLUEBERRIES, eFoodItemType.TOPPING },
        {UMBRELLAS, eFoodItemType.TOPPING },
        {LOLLIPOPS, eFoodItemType.TOPPING },
        {CHOCOLATE_BARS, eFoodItemType.TOPPING },
        {LICORICE, eFoodItemType.TOPPING },
        {UMBRELLAS_2, eFoodItemType.TOPPING },
        {STAR_SPRINKLES, eFoodItemType.TOPPING },
        {TRAIL_MIX, eFoodItemType.TOPPING },
        {NERDS, eFoodItemType.TOPPING },
        {PEANUT_BUTTER_CUPS, eFoodItemType.TOPPING },
        {BANANA_SLICES, eFoodItemType.FRUIT_SLICE },
        {KIWI_SLICES, eFoodItemType.FRUIT_SLICE },
        {RASPBERRIES, eFoodItemType.FRUIT_SLICE },
        {MANGO_SLICES, eFoodItemType.FRUIT_SLICE },
        {APPLE_SLICES, eFoodItemType.FRUIT_SLICE },
        {WATERMELON_SLICES, eFoodItemType.FRUIT_SLICE },
        {CRUSHED_ICE, eFoodItemType.CRUSHED_ICE },
        {SPLIT_BANANA, eFoodItemType.SPLIT_BANANA },
        {MILK, eFoodItemType.MILK },
        {YOGURT, eFoodItemType.YOGURT },
        {YOGURT_MANGO_SLICES, eFoodItemType.YOGURT },
        {YOGURT_KIWI_SLICES, eFoodItemType.YOGURT },
        {YOGURT_RASPBERRIES, eFoodItemType.YOGURT }
    };

    /// <summary>
    /// GET_TYPE types these six whipped creams as SAUCE like the plain sauces, so membership in
    /// this list is the only thing here that tells them apart. Three of them are in the LEMON list
    /// and three in the ORANGE list.
    /// </summary>
    public static readonly List<eFoodItemId> WHIPPED_SAUCES_LIST = new List<eFoodItemId>()
    {
        VANILLA_WHIPPED_CREAM,
        TROPICAL_FRUIT_WHIPPED_CREAM,
        CHOCOLATE_WHIPPED_CREAM,
        STRAWBERRY_WHIPPED_CREAM,
        KEY_LIME_WHIPPED_CREAM,
        PUMPKIN_SPICE_WHIPPED_CREAM
    };

    /// <summary>
    /// No item appears under two characters. List sizes are STRAWBERRY 11, LEMON 12, ORANGE 12,
    /// BLUEBERRY 12, CHERRY 14 and RASPBERRY 14. A repeated key in this initializer, like one in
    /// GET_TYPE, throws ArgumentException during type initialization, which surfaces as a
    /// TypeInitializationException on first use of the class. Because the lists are mutable and
    /// shared, editing one at runtime changes it for every caller.
    /// </summary>
    public static readonly Dictionary<eCharacterId, List<eFoodItemId>> CHARACTER_FOOD_ITEMS = new Dictionary<eCharacterId, List<eFoodItemId>>()
    {
        { eCharacterId.STRAWBERRY, new List<eFoodItemId>()
            {
                VANILLA_ICE_CREAM,
                STRAWBERRY_ICE_CREAM,
                CHOCOLATE_ICE_CREAM,
                GREEN_TEA_ICE_CREAM,
                CHOCOLATE_SAUCE,
                CARAMEL_SAUCE,
                STRAWBERRY_SAUCE,
                STRAWBERRIES,
                CANDY_SPRINKLES,
                WAFER_STICKS,
                CHOCOLATE_PRETZELS,
            }
        },
        { eCharacterId.LEMON, new List<eFoodItemId>()
            {
                BANANA_CHIP_ICE_CREAM,
                RASPBERRY_SWIRL_ICE_CREAM,
                CHOCOLATE_CHIP_COOKIE_DOUGH_ICE_CREAM,
                ROCKY_ROAD_ICE_CREAM,
                VANILLA_WHIPPED_CREAM,
                TROPICAL_FRUIT_WHIPPED_CREAM,
                CHOCOLATE_WHIPPED_CREAM,
                CHERRIES,
                PEANUTS,
                BROWNIES,
                MINI_EGGS,
                SPLIT_BANANA
            }
        },
        { eCharacterId.ORANGE, new List<eFoodItemId>()
            {
                ORANGE_DREAMSICLE_ICE_CREAM,
                BUTTERSCOTCH_ICE_CREAM,
                RAINBOW_ICE_CREAM,
                CHOCOLATE_ORANGE_ICE_CREAM,
                STRAWBERRY_WHIPPED_CREAM,
                KEY_LIME_WHIPPED_CREAM,
                PUMPKIN_SPICE_WHIPPED_CREAM,
                M_AND_MS,
                MARSHMALLOWS,
                CARAMELS,
                CHOCOLATE_CHIPS,
                MILK
            }
        },
        { eCharacterId.BLUEBERRY, new List<eFoodItemId>()
            {
                BLUEBERRY_ICE_CREAM,
                BLACK_RASPBERRY_ICE_CREAM,
                CANDY_CANE_ICE_CREAM,
                BIRTHDAY_CAKE_ICE_CREAM,
                PINK_JUICE,
                GREEN_JUICE,
                BLUE_JUICE,
                GUMMY_BEARS,
                CANDY_CANES,
                BLUEBERRIES,
                UMBRELLAS,
                CRUSHED_ICE
            }
        },
        { eCharacterId.CHERRY, new List<eFoodItemId>()
            {
                BENIIMO_ICE_CREAM,
                MINT_OREO_ICE_CREAM,
                NEOPOLITAN_ICE_CREAM,
                RED_VELVET_ICE_CREAM,
                GREEN_APPLE_SAUCE,
                WHITE_CHOCOLATE_SAUCE,
                HONEY_SAUCE,
                LOLLIPOPS,
                CHOCOLATE_BARS,
                LICORICE,
                UMBRELLAS_2,
                BANANA_SLICES,
                APPLE_SLICES,
                WATERMELON_SLICES
            }
        },
        { eCharacterId.RASPBERRY, new List<eFoodItemId>()
            {
                VERY_BERRY_RASPBERRY_ICE_CREAM,
                MOON_MIST_ICE_CREAM,
                BUTTER_PECAN_ICE_CREAM,
                COTTON_CANDY_ICE_CREAM,
                STAR_SPRINKLES,
                TRAIL_MIX,
                NERDS,
                PEANUT_BUTTER_CUPS,
                MANGO_SLICES,
                KIWI_SLICES,
                RASPBERRIES,
                YOGURT_MANGO_SLICES,
                YOGURT_KIWI_SLICES,
                YOGURT_RASPBERRIES
            }
        }
    };

    public eFoodItemId() : base() { }

    /// <summary>
    /// Use only on TypeSafeEnum inherited classes.
    /// </summary>
    public static eFoodItemId SafeCast(string foodItemName)
    {
        // The incoming name goes through EnumExtensions.AssetNameToEnum first, and only the
        // converted string is compared and cast below.
        string foodItemId = EnumExtensions.AssetNameToEnum(foodItemName);
        // Values comes from the TypeSafeEnum base and is read through the NONE instance. Each
        // entry is matched by ToString, and FindIndex returns -1 when no entry's string equals the
        // converted name.
        int dummyIndex = NONE.Values.FindIndex(x => x.ToString().CompareTo(foodItemId) == 0);
        // Only an index above zero converts the name. A result of -1, meaning no match, and a
        // result of 0 both take the NONE branch.
        if (dummyIndex > 0)
        {
            // This cast runs the implicit string operator below, so the instance comes from
            // TypeSafeEnum.CastedImplicitOperator for the converted name, not for the raw
            // foodItemName.
            return (eFoodItemId)foodItemId;
        }
        else
        {
            // Returning NONE instead of null lets callers compare the result without a null check.
            return NONE;
        }
    }

    /// <summary>
    /// Because the conversion is implicit, assigning any string to an eFoodItemId goes straight to
    /// the base helper and skips SafeCast's lookup and its NONE fallback.
    /// </summary>
    public static implicit operator eFoodItemId(string value)
    {
        return TypeSafeEnum.CastedImplicitOperator<eFoodItemId>(value);
    }

    public static implicit operator string(eFoodItemId typeSafeEnum)
    {
        // The parameter is not checked, so converting a null eFoodItemId to string throws
        // NullReferenceException.
        return typeSafeEnum.Value;
    }
}
