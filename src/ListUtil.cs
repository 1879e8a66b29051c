/*
 * List helpers: filling to a size, comparing element by element, and removing without shifting
 * (swap with the last) or from the end; reading and writing past the end (growing the list with a
 * fill value), mapping into a new list and reversing in place.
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

		/// <summary>
		/// Appends count copies of value.
		/// </summary>
		public static void Add<T>(this List<T> list, T value, int count)
		{
			for (int i = 0; i < count; i++)
			{
				list.Add(value);
			}
		}

		/// <summary>
		/// Returns the element at index, first growing the list with fill values so that index exists.
		/// </summary>
		public static T GetWithAutofill<T>(this List<T> list, int index, T fill)
		{
			while (list.Count <= index)
			{
				list.Add(fill);
			}
			return list[index];
		}

		/// <summary>
		/// Sets the element at index, first growing the list with fill values so that index exists.
		/// </summary>
		public static void SetWithAutofill<T>(this List<T> list, int index, T value, T fill)
		{
			list.GetWithAutofill(index, fill);
			list[index] = value;
		}

		public static List<U> SelectIntoNewList<T, U>(this List<T> list, Func<T, U> select)
		{
			var result = new List<U>(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				result.Add(select(list[i]));
			}
			return result;
		}

		public static void ReverseInPlace<T>(this List<T> list)
		{
			list.Reverse();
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
		/// Returns the removed element.
		/// </summary>
		public static T SwapRemoveAt<T>(this List<T> list, int index)
		{
			int last = list.Count - 1;
			T item = list[index];
			list[index] = list[last];
			list.RemoveAt(last);
			return item;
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
