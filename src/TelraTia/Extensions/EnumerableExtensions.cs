using System;
using System.Collections.Generic;

namespace TelraTia.Extensions
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Calls <paramref name="action"/> on every item of <paramref name="items"/> (dictionaries included).
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			if (items == null || action == null)
			{
				return;
			}

			foreach (T item in items)
			{
				action(item);
			}
		}
	}
}
