/*
 * Dictionary helpers: lookups that answer null or a default instead of throwing, adding to and
 * clearing dictionaries of lists, sets and dictionaries, and counting per key.
 */
using System.Collections.Generic;

namespace Game.Util
{
	public static class DictionaryUtil
	{
		public static V FindOrNull<K, V>(this Dictionary<K, V> dict, K key) where V : class
		{
			V value;
			return dict.TryGetValue(key, out value) ? value : null;
		}

		public static V FindOrDefault<K, V>(this Dictionary<K, V> dict, K key, V defaultValue)
		{
			V value;
			return dict.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static V FindOrDefault<K, V>(this Dictionary<K, V> dict, K key)
		{
			return FindOrDefault(dict, key, default(V));
		}

		/// <summary>
		/// Adds value to the list under key, making the list on first use.
		/// </summary>
		public static void Add<K, V>(Dictionary<K, List<V>> dict, K key, V value)
		{
			FindOrMakeSubList(dict, key).Add(value);
		}

		public static void Add<K, V>(Dictionary<K, HashSet<V>> dict, K key, V value)
		{
			HashSet<V> set;
			if (!dict.TryGetValue(key, out set))
			{
				set = new HashSet<V>();
				dict[key] = set;
			}
			set.Add(value);
		}

		/// <summary>
		/// Empties every inner collection, then the dictionary itself.
		/// </summary>
		public static void Clear<K, V>(Dictionary<K, List<V>> dict)
		{
			foreach (var list in dict.Values)
			{
				list.Clear();
			}
			dict.Clear();
		}

		public static void Clear<K, V>(Dictionary<K, HashSet<V>> dict)
		{
			foreach (var set in dict.Values)
			{
				set.Clear();
			}
			dict.Clear();
		}

		public static void Clear<K, K2, V>(Dictionary<K, Dictionary<K2, V>> dict)
		{
			foreach (var inner in dict.Values)
			{
				inner.Clear();
			}
			dict.Clear();
		}

		/// <summary>
		/// Returns the list under key, making and storing an empty one on first use.
		/// </summary>
		public static List<V> FindOrMakeSubList<K, V>(this Dictionary<K, List<V>> dict, K key)
		{
			List<V> list;
			if (!dict.TryGetValue(key, out list))
			{
				list = new List<V>();
				dict[key] = list;
			}
			return list;
		}

		public static void Increment<K>(this Dictionary<K, int> dict, K key, int amount = 1)
		{
			int value;
			dict.TryGetValue(key, out value);
			dict[key] = value + amount;
		}
	}
}
