using System.Collections.Generic;

/// <summary>
/// The six fruit characters; each owns an area of the world map, a sub map and a truck.
/// Declared in the game's area order.
/// </summary>
public class eCharacterId : TypeSafeEnum
{
	public static readonly eCharacterId STRAWBERRY = new eCharacterId();
	public static readonly eCharacterId LEMON = new eCharacterId();
	public static readonly eCharacterId ORANGE = new eCharacterId();
	public static readonly eCharacterId BLUEBERRY = new eCharacterId();
	public static readonly eCharacterId CHERRY = new eCharacterId();
	public static readonly eCharacterId RASPBERRY = new eCharacterId();

	public eCharacterId() : base() { }

	/// <summary>
	/// Every character, in declaration order.
	/// </summary>
	public new List<eCharacterId> Values
	{
		get { return base.Values.ConvertAll(x => (eCharacterId)x); }
	}

	/// <summary>
	/// The character named <paramref name="characterName"/> (an enum name or an asset name such as "Strawberry"),
	/// or null when no character has that name.
	/// </summary>
	public static eCharacterId SafeCast(string characterName)
	{
		eCharacterId characterId = null;
		if (!TrySafeCast(characterName, out characterId) && !string.IsNullOrEmpty(characterName))
		{
			TrySafeCast(TelraTia.Extensions.EnumExtensions.AssetNameToEnum(characterName), out characterId);
		}
		return characterId;
	}

	public static implicit operator eCharacterId(string value)
	{
		return TypeSafeEnum.CastedImplicitOperator<eCharacterId>(value);
	}

	public static implicit operator string(eCharacterId typeSafeEnum)
	{
		return ReferenceEquals(typeSafeEnum, null) ? null : typeSafeEnum.Value;
	}
}
