/*
 * Helpers: a collection is empty at Count 0, and an array index is valid from 0 to Length-1.
 */
using System.Collections.Generic;

namespace Pelsara
{
	public static class CollectionExtensions
	{
		public static bool IsEmpty<T>(this ICollection<T> collection)
		{
			return collection.Count == 0;
		}

		public static bool IsIndexWithinBounds<T>(this T[] array, int index)
		{
			return index >= 0 && index < array.Length;
		}
	}
}
