using System.Text;

namespace TelraTia.Extensions
{
	/// <summary>
	/// Conversions between enum names (UPPER_SNAKE_CASE, e.g. "VANILLA_ICE_CREAM") and asset names
	/// (PascalCase, e.g. "VanillaIceCream") used by resource paths, pack names and save keys.
	/// </summary>
	public static class EnumExtensions
	{
		/// <summary>
		/// "VANILLA_ICE_CREAM" → "VanillaIceCream", "UMBRELLAS_2" → "Umbrellas2".
		/// </summary>
		public static string EnumToAssetName(this string enumName)
		{
			if (string.IsNullOrEmpty(enumName))
			{
				return enumName;
			}

			StringBuilder builder = new StringBuilder(enumName.Length);
			bool isWordStart = true;
			for (int i = 0; i < enumName.Length; ++i)
			{
				char c = enumName[i];
				if (c == '_' || c == ' ' || c == '-')
				{
					isWordStart = true;
					continue;
				}

				builder.Append(isWordStart ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c));
				isWordStart = false;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Asset name of a TypeSafeEnum value: eCharacterId.STRAWBERRY → "Strawberry".
		/// </summary>
		public static string EnumToAssetName(this TypeSafeEnum typeSafeEnum)
		{
			return ReferenceEquals(typeSafeEnum, null) ? null : EnumToAssetName(typeSafeEnum.ToString());
		}

		/// <summary>
		/// "VanillaIceCream" → "VANILLA_ICE_CREAM", "MAndMs" → "M_AND_MS", "Umbrellas2" → "UMBRELLAS_2".
		/// An enum name is returned unchanged.
		/// </summary>
		public static string AssetNameToEnum(this string assetName)
		{
			if (string.IsNullOrEmpty(assetName))
			{
				return assetName;
			}

			StringBuilder builder = new StringBuilder(assetName.Length + 8);
			for (int i = 0; i < assetName.Length; ++i)
			{
				char c = assetName[i];
				if (c == ' ' || c == '-' || c == '_')
				{
					AppendSeparator(builder);
					continue;
				}

				if (i > 0)
				{
					char previous = assetName[i - 1];
					bool hasNext = i + 1 < assetName.Length;
					bool isWordStart =
						(char.IsUpper(c) && (char.IsLower(previous) || char.IsDigit(previous))) ||
						(char.IsUpper(c) && char.IsUpper(previous) && hasNext && char.IsLower(assetName[i + 1])) ||
						(char.IsDigit(c) && char.IsLetter(previous));
					if (isWordStart)
					{
						AppendSeparator(builder);
					}
				}

				builder.Append(char.ToUpperInvariant(c));
			}
			return builder.ToString();
		}

		private static void AppendSeparator(StringBuilder builder)
		{
			if (builder.Length > 0 && builder[builder.Length - 1] != '_')
			{
				builder.Append('_');
			}
		}
	}
}
