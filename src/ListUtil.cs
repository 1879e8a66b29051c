/*
 * List helpers: filling to a size, comparing element by element, and removing without shifting
 * (swap with the last) or from the end.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	public static class ListUtil
	{
		/// <summary>
		/// Appends new elements made by make until the list holds count of them.
		/// </summary>
		public static void Add<T>(List<T> list, Func<T> make, int count)
		{
			while (list.Count < count)
			{
				list.Add(make());
			}
		}

		public static bool ElementsEqual<T>(List<T> a, List<T> b)
		{
			if (a == null || b == null)
			{
				return a == b;
			}
			if (a.Count != b.Count)
			{
				return false;
			}
			var cmp = EqualityComparer<T>.Default;
			for (int i = 0; i < a.Count; i++)
			{
				if (!cmp.Equals(a[i], b[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Removes the element at index by moving the last element into its place; order is not kept.
		/// </summary>
		public static void SwapRemoveAt<T>(List<T> list, int index)
		{
			int last = list.Count - 1;
			list[index] = list[last];
			list.RemoveAt(last);
		}

		public static T RemoveLast<T>(this List<T> list)
		{
			int last = list.Count - 1;
			T item = list[last];
			list.RemoveAt(last);
			return item;
		}
	}
}
