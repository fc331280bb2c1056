/*
 * A type-safe enum of decoration ids, with one static instance per decoration plus NONE. Implicit
 * conversions to and from string go through TypeSafeEnum's CastedImplicitOperator and Value.
 * SafeCast maps an asset name to an id and returns NONE instead of an unknown value.
 */
using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

using TelraTia.Extensions;


public class eDecorationId : TypeSafeEnum {
	//=====================================================================
	// Constants
	//=====================================================================
	public static readonly eDecorationId NONE = new eDecorationId();

	/// <summary>
	/// Each field is a distinct instance. Code that looks up or converts these values relies on the
	/// list that TypeSafeEnum keeps.
	/// </summary>
	public static readonly eDecorationId STRAWBERRY_DECORATIVE_FIGURINE = new eDecorationId();
	public static readonly eDecorationId STRAWBERRY_DECORATIVE_SPEAKER = new eDecorationId();
	public static readonly eDecorationId STRAWBERRY_DECORATIVE_LANTERN = new eDecorationId();
	public static readonly eDecorationId STRAWBERRY_DECORATIVE_KEYBOARD = new eDecorationId();
	public static readonly eDecorationId BLUEBERRY_DECORATIVE_LIGHTS = new eDecorationId();
	public static readonly eDecorationId BLUEBERRY_DECORATIVE_SNOWGLOBE = new eDecorationId();
	public static readonly eDecorationId BLUEBERRY_DECORATIVE_SNOWMAN = new eDecorationId();
	public static readonly eDecorationId BLUEBERRY_DECORATIVE_TRAIN = new eDecorationId();
	public static readonly eDecorationId LEMON_DECORATIVE_HENNA = new eDecorationId();
	public static readonly eDecorationId LEMON_DECORATIVE_HANGING_LEI = new eDecorationId();
	public static readonly eDecorationId LEMON_DECORATIVE_HAWAIIAN_BERRYKIN = new eDecorationId();
	public static readonly eDecorationId LEMON_DECORATIVE_AQUARIUM = new eDecorationId();
	public static readonly eDecorationId CHERRY_DECORATIVE_BALLOONS = new eDecorationId();
	public static readonly eDecorationId CHERRY_DECORATIVE_CASINO_LIGHTS = new eDecorationId();
	public static readonly eDecorationId CHERRY_DECORATIVE_CINNAPUP = new eDecorationId();
	public static readonly eDecorationId CHERRY_DECORATIVE_STUFFED_ANIMALS = new eDecorationId();
	public static readonly eDecorationId RASPBERRY_DECORATIVE_CHIFFON_BUBBLEHEAD = new eDecorationId();
	public static readonly eDecorationId RASPBERRY_DECORATIVE_BONGOS = new eDecorationId();
	public static readonly eDecorationId RASPBERRY_DECORATIVE_DANCING_FLOWER = new eDecorationId();
	public static readonly eDecorationId RASPBERRY_DECORATIVE_JEWELS = new eDecorationId();
	public static readonly eDecorationId ORANGE_DECORATIVE_MARMALADE = new eDecorationId();
	public static readonly eDecorationId ORANGE_DECORATIVE_CACTUS = new eDecorationId();
	public static readonly eDecorationId ORANGE_DECORATIVE_RADIO = new eDecorationId();
	public static readonly eDecorationId ORANGE_DECORATIVE_FLAGS = new eDecorationId();
	
	//=====================================================================
	// Methods
	//=====================================================================
	/// <summary>
	/// Safely cast a string to a eDecorationId
	/// </summary>
	public static eDecorationId SafeCast(STRING decorationName) {
		// The name is first converted by the AssetNameToEnum extension, and the result is compared
		// against every known value.
		STRING decorationId = decorationName.AssetNameToEnum();
		// String.CompareTo uses the current culture, and FindIndex returns -1 when nothing
		// matches.
		INT index = NONE.Values.FindIndex(x => x.ToString().CompareTo(decorationId) == 0);
		// Only an index above 0 counts as a match, so a name that is not found (-1) and whatever
		// value sits first in Values (0) both give NONE. A match at index 3, for example, casts
		// the converted name.
		return index > 0 ? (eDecorationId)decorationId : eDecorationId.NONE;
	}
	
	/// <summary>
	/// Conversion from string is delegated to the base class helper for this enum type.
	/// </summary>
	public static implicit operator eDecorationId(STRING value) { return CastedImplicitOperator<eDecorationId>(value); }
	/// <summary>
	/// Conversion to string returns the instance's Value.
	/// </summary>
	public static implicit operator STRING(eDecorationId typeSafeEnum) { return typeSafeEnum.Value; }
}
