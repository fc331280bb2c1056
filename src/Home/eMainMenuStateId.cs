/// <summary>
/// Type safe enum used within the main menu flow.
/// </summary>
public class eMainMenuStateId : TypeSafeEnum
{
	/// <summary>
	/// Each state is its own instance created here, and the flow refers to states through these
	/// static fields.
	/// </summary>
	public static readonly eMainMenuStateId FTUX_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId ZOOM_IN_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId WAIT_FOR_TRANSITION_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId MONUMENT_REVEAL_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId AREA_COMPLETE_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId ALL_AREAS_COMPLETE_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId ALL_STARS_COLLECTED_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId CHEST_FLY_OVER_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId DIALOGUE_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId OVERALL_EVOLUTION_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId REVEAL_ALL_AREAS_STATE = new eMainMenuStateId();
	public static readonly eMainMenuStateId END_STATE = new eMainMenuStateId();

	/// <summary>
	/// Lets a string be used wherever an eMainMenuStateId is expected. The conversion goes through
	/// CastedImplicitOperator in the TypeSafeEnum base class.
	/// </summary>
	public static implicit operator eMainMenuStateId(string value) { return CastedImplicitOperator<eMainMenuStateId>(value); }
}
