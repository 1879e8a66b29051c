/*
 * Linear-search extension methods over arrays. One reports whether a value is present, and two
 * return the first matching index or -1. They are split by struct and class constraints, so only
 * the class version lets a null element match a null candidate.
 */
using System;
using UnityEngine;

namespace Game.Util {
	public static class ArrayUtil {
		public static bool ContainsValue<T>(this T[] array, T candidate) {
			for (int i = 0, n = array.Length; i < n; i++) {
				var val = array[i];
				if (val != null && val.Equals(candidate)) return true;
			}

			return false;
		}

		public static int IndexOfStruct<T>(this T[] array, T candidate) where T : struct {
			for (int i = 0, n = array.Length; i < n; i++) {
				var val = array[i];
				if (val.Equals(candidate)) return i;
			}

			return -1;
		}

		public static int IndexOf<T>(this T[] array, T candidate) where T : class {
			for (int i = 0, n = array.Length; i < n; i++) {
				var val = array[i];
				// A null element equals only a null candidate, so searching for null finds the
				// first empty slot.
				if (val == null ? candidate == null : val.Equals(candidate)) return i;
			}

			return -1;
		}
	}
}
