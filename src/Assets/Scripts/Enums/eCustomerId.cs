/*
 * Defines the customer identifiers as static instances of a type-safe enum: thirty-five numbered
 * regular customers and six special ones. The special ones are also collected in
 * SPECIAL_CUSTOMERS. Ids are used as dictionary keys in CustomerCharacter's puppet table. Implicit
 * conversions let an id be handed around as a string and read back from one.
 */
using System.Collections.Generic;
using UnityEngine;

public class eCustomerId : TypeSafeEnum
{
    /// <summary>
    /// Regular customers, numbered 01 to 35. None of them has a puppet entry in CustomerCharacter,
    /// so all of them use the inherited animation loader.
    /// </summary>
    public static readonly eCustomerId CUSTOMER_01 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_02 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_03 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_04 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_05 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_06 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_07 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_08 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_09 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_10 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_11 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_12 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_13 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_14 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_15 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_16 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_17 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_18 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_19 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_20 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_21 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_22 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_23 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_24 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_25 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_26 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_27 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_28 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_29 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_30 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_31 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_32 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_33 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_34 = new eCustomerId();
    public static readonly eCustomerId CUSTOMER_35 = new eCustomerId();
    /// <summary>
    /// The six special customers. Each one has its own puppet key in CustomerCharacter.
    /// </summary>
    public static readonly eCustomerId SPECIAL_CUSTOMER_BLUEBERRY = new eCustomerId();
    public static readonly eCustomerId SPECIAL_CUSTOMER_CHERRY = new eCustomerId();
    public static readonly eCustomerId SPECIAL_CUSTOMER_LEMON = new eCustomerId();
    public static readonly eCustomerId SPECIAL_CUSTOMER_ORANGE = new eCustomerId();
    public static readonly eCustomerId SPECIAL_CUSTOMER_RASPBERRY = new eCustomerId();
    public static readonly eCustomerId SPECIAL_CUSTOMER_STRAWBERRY = new eCustomerId();

    /// <summary>
    /// Lists the same six special ids in declaration order. Static initializers run in textual
    /// order, so these fields are already set when the list is built; moving the list above them
    /// would fill it with nulls.
    /// </summary>
    public static readonly List<eCustomerId> SPECIAL_CUSTOMERS = new List<eCustomerId>
    {
        SPECIAL_CUSTOMER_BLUEBERRY,
        SPECIAL_CUSTOMER_CHERRY,
        SPECIAL_CUSTOMER_LEMON,
        SPECIAL_CUSTOMER_ORANGE,
        SPECIAL_CUSTOMER_RASPBERRY,
        SPECIAL_CUSTOMER_STRAWBERRY
    };

    /// <summary>
    /// Public parameterless constructor, used by each static field above.
    /// </summary>
    public eCustomerId() { }

    public static implicit operator eCustomerId(string value)
    {
        // Delegates the lookup of the matching instance to TypeSafeEnum; what happens on unknown
        // text is decided there.
        return TypeSafeEnum.CastedImplicitOperator<eCustomerId>(value);
    }

    public static implicit operator string(eCustomerId typeSafeEnum)
    {
        // Reads Value with no null check, so converting a null id throws a NullReferenceException.
        return typeSafeEnum.Value;
    }
}
