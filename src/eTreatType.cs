/*
 * Defines the treat kinds as a type safe enum along with static lookup tables. The tables map each
 * treat to its container item, each character to the treats it takes, and each treat to its
 * required and optional food types. TreatContainer reads the required table and compares against
 * SOFT. Conversions to and from strings go through the base class helpers, and SafeCast falls back
 * to NONE.
 */
using System.Collections.Generic;
using TelraTia.Extensions;

/// <summary>
/// Represents a type of treat. Treat types have relationships to other components that affect the overall
/// gameplay loop, so deriving a separate type safe enum keeps its destined expansions safe.
/// </summary>
public class eTreatType : TypeSafeEnum
{
    /// <summary>
    /// NONE is the SafeCast fallback and has no entry in any of the tables, so indexing a table
    /// with it throws KeyNotFoundException.
    /// </summary>
    public static readonly eTreatType NONE = new eTreatType();
    public static readonly eTreatType REGULAR = new eTreatType();
    public static readonly eTreatType SOFT = new eTreatType();
    public static readonly eTreatType BANANA_SPLIT = new eTreatType();
    public static readonly eTreatType MILKSHAKE = new eTreatType();
    public static readonly eTreatType SNOW_CONE = new eTreatType();
    public static readonly eTreatType SMOOTHIE = new eTreatType();
    public static readonly eTreatType FRO_YO = new eTreatType();
    /// <summary>
    /// Maps each treat to the food item id of its container.
    /// </summary>
    public static readonly Dictionary<eTreatType, eFoodItemId> GET_CONTAINER_ID
        = new Dictionary<eTreatType, eFoodItemId>() {
            { eTreatType.REGULAR, eFoodItemId.REGULAR_CONE },
            { eTreatType.SOFT, eFoodItemId.WAFFLE_CUP },
            { eTreatType.SNOW_CONE, eFoodItemId.SNOW_CUP },
            { eTreatType.BANANA_SPLIT, eFoodItemId.BANANA_SPLIT_CUP },
            { eTreatType.FRO_YO, eFoodItemId.FRO_YO_CUP },
            { eTreatType.SMOOTHIE, eFoodItemId.SMOOTHIE_GLASS },
            { eTreatType.MILKSHAKE, eFoodItemId.MILKSHAKE_GLASS }
    };

    /// <summary>
    /// Each character takes REGULAR plus one other treat type.
    /// </summary>
    public static readonly Dictionary<eCharacterId, List<eTreatType>> CHARACTER_TREAT_TYPES
        = new Dictionary<eCharacterId, List<eTreatType>>()
    {
        { eCharacterId.STRAWBERRY, new List<eTreatType> { eTreatType.REGULAR, eTreatType.SOFT } },
        { eCharacterId.LEMON, new List<eTreatType> { eTreatType.REGULAR, eTreatType.BANANA_SPLIT } },
        { eCharacterId.ORANGE, new List<eTreatType> { eTreatType.REGULAR, eTreatType.MILKSHAKE } },
        { eCharacterId.BLUEBERRY, new List<eTreatType> { eTreatType.REGULAR, eTreatType.SNOW_CONE } },
        { eCharacterId.RASPBERRY, new List<eTreatType> { eTreatType.REGULAR, eTreatType.FRO_YO } },
        { eCharacterId.CHERRY, new List<eTreatType> { eTreatType.REGULAR, eTreatType.SMOOTHIE } }
    };


    /// <summary>
    /// Repeated entries express counts: BANANA_SPLIT needs one split banana and two flavours, and
    /// SMOOTHIE needs two fruit slices. TreatContainer consumes one entry per matching added item.
    /// </summary>
    public static readonly Dictionary<eTreatType, List<eFoodItemType>> TREAT_TYPE_NECESSARY_FOOD_TYPES
    = new Dictionary<eTreatType, List<eFoodItemType>>()
    {
       { eTreatType.BANANA_SPLIT, new List<eFoodItemType>(){
                eFoodItemType.SPLIT_BANANA,
                eFoodItemType.FLAVOUR,
                eFoodItemType.FLAVOUR
            } },
        { eTreatType.FRO_YO, new List<eFoodItemType>(){
                eFoodItemType.YOGURT
            } },
        { eTreatType.MILKSHAKE, new List<eFoodItemType>(){
                eFoodItemType.MILK,
                eFoodItemType.FLAVOUR
            } },
        { eTreatType.REGULAR, new List<eFoodItemType>(){
                eFoodItemType.FLAVOUR
            } },
        { eTreatType.SOFT, new List<eFoodItemType>(){
                eFoodItemType.FLAVOUR,
                eFoodItemType.FLAVOUR
            } },
        { eTreatType.SMOOTHIE, new List<eFoodItemType>(){
                eFoodItemType.FRUIT_SLICE,
                eFoodItemType.FRUIT_SLICE
            } },
        { eTreatType.SNOW_CONE, new List<eFoodItemType>(){
                eFoodItemType.CRUSHED_ICE
            } }
    };

    /// <summary>
    /// Food types a treat may take beyond its requirements; REGULAR lists FLAVOUR here in addition
    /// to the one it requires.
    /// </summary>
    public static readonly Dictionary<eTreatType, List<eFoodItemType>> TREAT_TYPE_OPTIONAL_FOOD_TYPES
        = new Dictionary<eTreatType, List<eFoodItemType>>()
        {
            { eTreatType.BANANA_SPLIT, new List<eFoodItemType>(){
                eFoodItemType.SAUCE,
                eFoodItemType.TOPPING
            } },
            { eTreatType.FRO_YO, new List<eFoodItemType>(){
                eFoodItemType.FRUIT_SLICE,
                eFoodItemType.TOPPING
            } },
            { eTreatType.MILKSHAKE, new List<eFoodItemType>(){
                eFoodItemType.SAUCE,
                eFoodItemType.TOPPING
            } },
            { eTreatType.REGULAR, new List<eFoodItemType>(){
                eFoodItemType.FLAVOUR,
                eFoodItemType.SAUCE,
                eFoodItemType.TOPPING
            } },
            { eTreatType.SOFT, new List<eFoodItemType>(){
                eFoodItemType.SAUCE,
                eFoodItemType.TOPPING
            } },
            { eTreatType.SMOOTHIE, new List<eFoodItemType>(){
                eFoodItemType.SAUCE,
                eFoodItemType.TOPPING
            } },
            { eTreatType.SNOW_CONE, new List<eFoodItemType>(){
                eFoodItemType.SAUCE,
                eFoodItemType.TOPPING
            } }
        };

    /// <summary>
    /// Returns the key of the first enumerated pair whose list contains the treat. REGULAR is in
    /// every list, so it yields whichever character is enumerated first; an unlisted treat yields
    /// null.
    /// </summary>
    public static eCharacterId GetCharacterForTreatType(eTreatType treatType)
    {
        foreach(KeyValuePair<eCharacterId, List<eTreatType>> pair in CHARACTER_TREAT_TYPES)
        {
            if(pair.Value.Contains(treatType))
            {
                return pair.Key;
            }
        }

        return null;
    }

    public static implicit operator eTreatType(string value)
    {
        return CastedImplicitOperator<eTreatType>(value);
    }

    public static implicit operator string(eTreatType typeSafeEnum)
    {
        // Returns the stored string Value, which is what serialized fields such as m_TreatType
        // hold.
        return typeSafeEnum.Value;
    }

    public static eTreatType SafeCast(string treatName)
    {
        // The name is normalized with AssetNameToEnum before matching.
        string treatId = treatName.AssetNameToEnum();
        int index = eTreatType.NONE.Values.FindIndex(x => x.ToString().CompareTo(treatId) == 0);

        // Only a match past index 0 of Values returns the converted id; a miss, where FindIndex
        // gives -1, or a match at index 0 both give NONE.
        if(index > 0)
        {
            return treatId;
        }
        else
        {
            return eTreatType.NONE;
        }
    }
}
