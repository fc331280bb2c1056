using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// JSON codec over Hashtable and ArrayList.
	/// Decoding gives Hashtable for objects, ArrayList for arrays, string, double for every number, bool and null.
	/// Encoding accepts any IDictionary (keys written as strings), any IEnumerable (arrays), strings, numbers,
	/// bools and null; any other value is written as its ToString() string.
	/// </summary>
	public static class BudgeJson
	{
		#region Public Methods

		/// <summary>
		/// Parses <paramref name="json"/>; returns null when it is empty or not valid JSON.
		/// </summary>
		public static object jsonDecode(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			Parser parser = new Parser(json);
			object value;
			if (!parser.TryParseValue(out value))
			{
				return null;
			}

			parser.SkipWhitespace();
			return parser.IsAtEnd ? value : null;
		}

		/// <summary>
		/// Writes <paramref name="json"/> as JSON text.
		/// </summary>
		/// <param name="prettyPrint">Indent objects and arrays over several lines.</param>
		/// <param name="sortKeys">Write object keys in ordinal order (stable output).</param>
		public static string jsonEncode(object json, bool prettyPrint = false, bool sortKeys = false)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, json, prettyPrint, sortKeys, 0);
			return builder.ToString();
		}

		#endregion

		#region Encoding

		private static void WriteValue(StringBuilder builder, object value, bool prettyPrint, bool sortKeys, int depth)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				WriteString(builder, (string)value);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				WriteObject(builder, (IDictionary)value, prettyPrint, sortKeys, depth);
			}
			else if (value is IEnumerable)
			{
				WriteArray(builder, (IEnumerable)value, prettyPrint, sortKeys, depth);
			}
			else if (value is char)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is float)
			{
				WriteNumber(builder, ((float)value).ToString("R", CultureInfo.InvariantCulture), (float)value);
			}
			else if (value is double)
			{
				WriteNumber(builder, ((double)value).ToString("R", CultureInfo.InvariantCulture), (double)value);
			}
			else if (value is decimal)
			{
				builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is Enum)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				WriteString(builder, value.ToString());
			}
		}

		private static void WriteNumber(StringBuilder builder, string text, double value)
		{
			// JSON has no NaN or infinity.
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				builder.Append("null");
			}
			else
			{
				builder.Append(text);
			}
		}

		private static void WriteObject(StringBuilder builder, IDictionary dictionary, bool prettyPrint, bool sortKeys, int depth)
		{
			ArrayList keys = new ArrayList(dictionary.Keys);
			if (sortKeys)
			{
				keys.Sort(new KeyComparer());
			}

			builder.Append('{');
			bool isFirst = true;
			foreach (object key in keys)
			{
				if (!isFirst)
				{
					builder.Append(',');
				}
				isFirst = false;

				NewLine(builder, prettyPrint, depth + 1);
				WriteString(builder, Convert.ToString(key, CultureInfo.InvariantCulture));
				builder.Append(prettyPrint ? ": " : ":");
				WriteValue(builder, dictionary[key], prettyPrint, sortKeys, depth + 1);
			}

			if (!isFirst)
			{
				NewLine(builder, prettyPrint, depth);
			}
			builder.Append('}');
		}

		private static void WriteArray(StringBuilder builder, IEnumerable items, bool prettyPrint, bool sortKeys, int depth)
		{
			builder.Append('[');
			bool isFirst = true;
			foreach (object item in items)
			{
				if (!isFirst)
				{
					builder.Append(',');
				}
				isFirst = false;

				NewLine(builder, prettyPrint, depth + 1);
				WriteValue(builder, item, prettyPrint, sortKeys, depth + 1);
			}

			if (!isFirst)
			{
				NewLine(builder, prettyPrint, depth);
			}
			builder.Append(']');
		}

		private static void NewLine(StringBuilder builder, bool prettyPrint, int depth)
		{
			if (prettyPrint)
			{
				builder.Append('\n');
				builder.Append('\t', depth);
			}
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			for (int i = 0; i < text.Length; ++i)
			{
				char c = text[i];
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							builder.Append("\\u");
							builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}

		private class KeyComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return string.CompareOrdinal(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture));
			}
		}

		#endregion

		#region Decoding

		private class Parser
		{
			private readonly string m_Json;
			private int m_Index;

			public Parser(string json)
			{
				m_Json = json;
				m_Index = 0;
			}

			public bool IsAtEnd
			{
				get { return m_Index >= m_Json.Length; }
			}

			public void SkipWhitespace()
			{
				while (m_Index < m_Json.Length && char.IsWhiteSpace(m_Json[m_Index]))
				{
					++m_Index;
				}
			}

			public bool TryParseValue(out object value)
			{
				value = null;
				SkipWhitespace();
				if (IsAtEnd)
				{
					return false;
				}

				char c = m_Json[m_Index];
				switch (c)
				{
					case '{':
						return TryParseObject(out value);
					case '[':
						return TryParseArray(out value);
					case '"':
						string text;
						bool isString = TryParseString(out text);
						value = text;
						return isString;
					case 't':
						value = true;
						return TryConsumeWord("true");
					case 'f':
						value = false;
						return TryConsumeWord("false");
					case 'n':
						value = null;
						return TryConsumeWord("null");
					default:
						if (c == '-' || char.IsDigit(c))
						{
							return TryParseNumber(out value);
						}
						return false;
				}
			}

			private bool TryParseObject(out object value)
			{
				value = null;
				Hashtable table = new Hashtable();
				++m_Index; // {

				SkipWhitespace();
				if (!IsAtEnd && m_Json[m_Index] == '}')
				{
					++m_Index;
					value = table;
					return true;
				}

				while (true)
				{
					SkipWhitespace();
					string key;
					if (IsAtEnd || m_Json[m_Index] != '"' || !TryParseString(out key))
					{
						return false;
					}

					SkipWhitespace();
					if (IsAtEnd || m_Json[m_Index] != ':')
					{
						return false;
					}
					++m_Index;

					object item;
					if (!TryParseValue(out item))
					{
						return false;
					}
					table[key] = item;

					SkipWhitespace();
					if (IsAtEnd)
					{
						return false;
					}
					if (m_Json[m_Index] == ',')
					{
						++m_Index;
						continue;
					}
					if (m_Json[m_Index] == '}')
					{
						++m_Index;
						value = table;
						return true;
					}
					return false;
				}
			}

			private bool TryParseArray(out object value)
			{
				value = null;
				ArrayList list = new ArrayList();
				++m_Index; // [

				SkipWhitespace();
				if (!IsAtEnd && m_Json[m_Index] == ']')
				{
					++m_Index;
					value = list;
					return true;
				}

				while (true)
				{
					object item;
					if (!TryParseValue(out item))
					{
						return false;
					}
					list.Add(item);

					SkipWhitespace();
					if (IsAtEnd)
					{
						return false;
					}
					if (m_Json[m_Index] == ',')
					{
						++m_Index;
						continue;
					}
					if (m_Json[m_Index] == ']')
					{
						++m_Index;
						value = list;
						return true;
					}
					return false;
				}
			}

			private bool TryParseString(out string value)
			{
				value = null;
				StringBuilder builder = new StringBuilder();
				++m_Index; // opening quote

				while (m_Index < m_Json.Length)
				{
					char c = m_Json[m_Index++];
					if (c == '"')
					{
						value = builder.ToString();
						return true;
					}

					if (c != '\\')
					{
						builder.Append(c);
						continue;
					}

					if (IsAtEnd)
					{
						return false;
					}

					char escaped = m_Json[m_Index++];
					switch (escaped)
					{
						case '"': builder.Append('"'); break;
						case '\\': builder.Append('\\'); break;
						case '/': builder.Append('/'); break;
						case 'b': builder.Append('\b'); break;
						case 'f': builder.Append('\f'); break;
						case 'n': builder.Append('\n'); break;
						case 'r': builder.Append('\r'); break;
						case 't': builder.Append('\t'); break;
						case 'u':
							int code;
							if (m_Index + 4 > m_Json.Length ||
								!int.TryParse(m_Json.Substring(m_Index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
							{
								return false;
							}
							builder.Append((char)code);
							m_Index += 4;
							break;
						default:
							return false;
					}
				}
				return false;
			}

			private bool TryParseNumber(out object value)
			{
				value = null;
				int start = m_Index;
				while (m_Index < m_Json.Length && "+-0123456789.eE".IndexOf(m_Json[m_Index]) >= 0)
				{
					++m_Index;
				}

				double number;
				if (!double.TryParse(m_Json.Substring(start, m_Index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					return false;
				}
				value = number;
				return true;
			}

			private bool TryConsumeWord(string word)
			{
				if (string.CompareOrdinal(m_Json, m_Index, word, 0, word.Length) != 0)
				{
					return false;
				}
				m_Index += word.Length;
				return true;
			}
		}

		#endregion
	}
}
