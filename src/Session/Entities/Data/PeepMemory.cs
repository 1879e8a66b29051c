/*
 * Keeps expiring facts in a list sorted latest-expiry first, so ExpireMemory trims due facts from
 * the tail, while HasMemory scans the whole list, so duplicate propositions may coexist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Session.Entities.Data
{
	//holds state of the world reasons to construct queries for decision-making

	public class PeepMemory
	{
		public List<PeepMemoryEntry> data = new List<PeepMemoryEntry>();

		public void AddMemory(float expiration, string proposition, bool value)
		{
			data.Add(new PeepMemoryEntry() { exp = expiration, prop = proposition, value = value });

			// Re-sorting on every add keeps the soonest expiry last; for example, expiries 5, 3
			// and 9 become 9, 5, 3.
			data.Sort(Comparer);
		}


		public bool HasMemory(string proposition, bool value)
		{
			for (int i = 0, j = data.Count; i < j; i++)
			{
				if (data[i].prop == proposition)
				{
					if (data[i].value == value)
					{
						return true;
					}
				}
			}

			return false;
		}

		//call every update, now = Time.time, expirecallback to subscribe to eviction events
		public void ExpireMemory(float now, System.Action<PeepMemoryEntry> expirecallback = null)
		{
			while (data.Count > 0)
			{
				int idx = data.Count - 1;

				float exp = data[idx].exp;

				// With that order, now 4 removes 3 and then stops at 5; a fact expires once now
				// equals its time.
				if (now < exp) break;

				if (expirecallback != null) expirecallback(data[idx]);

				data.RemoveAt(idx);
			}
		}

		public static int Comparer(PeepMemoryEntry a, PeepMemoryEntry b)
		{
			if (a.exp < b.exp) return 1;
			if (a.exp > b.exp) return -1;

			return 0;
		}


	}
}
