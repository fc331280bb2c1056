using System.Collections;

namespace TelraTia.JsonUtilities
{
	public static class BudgeJsonExtensions
	{
		/// <summary>
		/// The dictionary (Hashtable, Dictionary&lt;string, string&gt; ...) as JSON text.
		/// </summary>
		public static string toJson(this IDictionary dictionary, bool prettyPrint = false)
		{
			return BudgeJson.jsonEncode(dictionary, prettyPrint, false);
		}

		/// <summary>
		/// The JSON object in <paramref name="json"/>, or null when it does not hold one.
		/// </summary>
		public static Hashtable hashtableFromJson(this string json)
		{
			return BudgeJson.jsonDecode(json) as Hashtable;
		}
	}
}
