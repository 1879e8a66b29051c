/*
 * Averages of value lists that may be empty: null when there is nothing to average.
 */
using System.Collections.Generic;

namespace Game.Systems
{
	public static class FloatListUtil
	{
		public static float? Average(this List<float> values)
		{
			if (values == null || values.Count == 0)
				return null;
			float sum = 0f;
			for (int i = 0; i < values.Count; i++)
				sum += values[i];
			return sum / values.Count;
		}
	}
}
