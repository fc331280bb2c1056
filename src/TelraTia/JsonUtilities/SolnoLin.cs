namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// Name the save code uses for the game's JSON codec (<see cref="BudgeJson"/>).
	/// </summary>
	public static class SolnoLin
	{
		/// <inheritdoc cref="BudgeJson.jsonDecode"/>
		public static object jsonDecode(string json)
		{
			return BudgeJson.jsonDecode(json);
		}

		/// <inheritdoc cref="BudgeJson.jsonEncode"/>
		public static string jsonEncode(object json, bool prettyPrint = false, bool sortKeys = false)
		{
			return BudgeJson.jsonEncode(json, prettyPrint, sortKeys);
		}
	}
}
