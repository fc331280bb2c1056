/*
 * Type-safe set of sub map state ids. SubMapState's TypeSafeEnum attributes use it to choose its
 * serialized id strings. Each static field is a distinct instance.
 */
using UnityEngine;

public class eSubMapStateId : TypeSafeEnum
{
	/// <summary>
	/// Lets a string, such as a serialized state id, be used where an eSubMapStateId is expected,
	/// through the base class helper.
	/// </summary>
	public static implicit operator eSubMapStateId( string value )
	{
		return (CastedImplicitOperator<eSubMapStateId>( value ));
	}

    public static readonly eSubMapStateId INTRO_SCROLL_STATE = new eSubMapStateId();
	public static readonly eSubMapStateId STAR_REVEAL_STATE = new eSubMapStateId();
    public static readonly eSubMapStateId LEVEL_REVEAL_STATE = new eSubMapStateId();
    public static readonly eSubMapStateId FLYOVER_CRATE_STATE = new eSubMapStateId();
    public static readonly eSubMapStateId FLYOVER_CHEST_STATE = new eSubMapStateId();
    public static readonly eSubMapStateId FLYOVER_NO_DROP_STATE = new eSubMapStateId();
    public static readonly eSubMapStateId MONUMENT_REVEAL_STATE = new eSubMapStateId();
    public static readonly eSubMapStateId SCENE_CHANGE_STATE = new eSubMapStateId();
    public static readonly eSubMapStateId END_STATE = new eSubMapStateId();
}
