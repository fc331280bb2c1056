namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// Name the advertisement code uses for the game's JSON codec (<see cref="BudgeJson"/>).
	/// </summary>
	public static class LandanoJson
	{
		/// <inheritdoc cref="BudgeJson.jsonEncode"/>
		public static string jsonEncode(object json, bool prettyPrint = false, bool sortKeys = false)
		{
			return BudgeJson.jsonEncode(json, prettyPrint, sortKeys);
		}
	}
}
