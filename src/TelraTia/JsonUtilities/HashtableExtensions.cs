using System;
using System.Collections;
using System.Globalization;

namespace TelraTia.JsonUtilities
{
	public static class HashtableExtensions
	{
		/// <summary>
		/// The value under <paramref name="key"/> as a T, or <paramref name="defaultValue"/> when the key is missing
		/// or its value cannot be read as a T (numbers and strings are converted, e.g. a decoded double to an int).
		/// </summary>
		public static T GetValue<T>(this Hashtable hashtable, string key, T defaultValue = default(T))
		{
			if (hashtable == null || key == null || !hashtable.ContainsKey(key))
			{
				return defaultValue;
			}

			object value = hashtable[key];
			if (value is T)
			{
				return (T)value;
			}
			if (value == null)
			{
				return defaultValue;
			}

			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try
			{
				if (type.IsEnum)
				{
					return (T)Enum.Parse(type, value.ToString(), true);
				}
				if (type == typeof(string))
				{
					return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				{
					return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}
	}
}
