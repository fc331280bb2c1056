/*
 * Type-safe enum of food item categories that converts to and from strings through implicit
 * operators. It also carries a static table that gives each category a numeric priority.
 */
using System.Collections.Generic;

public class eFoodItemType : TypeSafeEnum
{
	public static readonly eFoodItemType NONE = new eFoodItemType();
	public static readonly eFoodItemType TREAT = new eFoodItemType();
	public static readonly eFoodItemType FLAVOUR = new eFoodItemType();
	public static readonly eFoodItemType SAUCE = new eFoodItemType();
	public static readonly eFoodItemType FRUIT_SLICE = new eFoodItemType();
	public static readonly eFoodItemType TOPPING = new eFoodItemType();
	public static readonly eFoodItemType CRUSHED_ICE = new eFoodItemType();
	public static readonly eFoodItemType SPLIT_BANANA = new eFoodItemType();
	public static readonly eFoodItemType YOGURT = new eFoodItemType();
	public static readonly eFoodItemType MILK = new eFoodItemType();
	public static readonly Dictionary< eFoodItemType, int > FOOD_TYPE_PRIORITY;
	public static int DEFAULT_PRIORITY = 10;

	public static implicit operator eFoodItemType( string value )
	{
		return TypeSafeEnum.CastedImplicitOperator<eFoodItemType>(value);
	}

	public static implicit operator string( eFoodItemType typeSafeEnum )
	{
		return typeSafeEnum.Value;
	}

	/// <summary>
	/// Several categories share a value, for example FLAVOUR, CRUSHED_ICE, YOGURT and MILK all get
	/// 2. NONE has no entry, so indexing the table with it throws KeyNotFoundException; callers
	/// that need a value for NONE must check first.
	/// </summary>
	static eFoodItemType()
	{
		FOOD_TYPE_PRIORITY = new Dictionary<eFoodItemType, int>();
		FOOD_TYPE_PRIORITY.Add( TREAT, 0 );
		FOOD_TYPE_PRIORITY.Add( SPLIT_BANANA, 1 );
		FOOD_TYPE_PRIORITY.Add( FLAVOUR, 2 );
		FOOD_TYPE_PRIORITY.Add( CRUSHED_ICE, 2 );
		FOOD_TYPE_PRIORITY.Add( YOGURT, 2 );
		FOOD_TYPE_PRIORITY.Add( MILK, 2 );
		FOOD_TYPE_PRIORITY.Add( SAUCE, 3 );
		FOOD_TYPE_PRIORITY.Add( FRUIT_SLICE, 3 );
		FOOD_TYPE_PRIORITY.Add( TOPPING, 4 );
	}
}
