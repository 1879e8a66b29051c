/*
 * Small maths helpers: clamping, linear interpolation and its inverse, an even test, a modulus that is never
 * negative, snapping to a step, counting period boundaries crossed, and hour-of-day intervals
 * that may wrap past midnight.
 */
using System;

namespace Game.Util
{
	public static class MathUtil
	{
		public static int Clamp(this int value, int min, int max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp(this float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		/// <summary>
		/// t = 0 gives from, t = 1 gives to; t is not clamped.
		/// </summary>
		public static float Interpolate(this float t, float from, float to)
		{
			return from + (to - from) * t;
		}

		/// <summary>
		/// Inverse of Interpolate: where value lies between from (0) and to (1). 0 when from equals to.
		/// </summary>
		public static float Uninterpolate(float value, float from, float to)
		{
			return (to == from) ? 0f : (value - from) / (to - from);
		}

		/// <summary>
		/// Maps value from the range [frommin, frommax] to [tomin, tomax], e.g. 1 in 0..2 to 0..100 is 50.
		/// </summary>
		public static float ConvertRange(this float value, float frommin, float frommax, float tomin, float tomax)
		{
			return Interpolate(Uninterpolate(value, frommin, frommax), tomin, tomax);
		}

		public static bool IsEven(this int value)
		{
			return (value & 1) == 0;
		}

		/// <summary>
		/// Remainder that keeps the sign of the divisor, so Modulus(-1, 24) is 23.
		/// </summary>
		public static int Modulus(int value, int n)
		{
			int r = value % n;
			return r < 0 ? r + n : r;
		}

		public static float Modulus(float value, float n)
		{
			float r = value % n;
			return r < 0 ? r + n : r;
		}

		/// <summary>
		/// Rounds to the nearest multiple of step, e.g. SnapTo(1234, 100) is 1200.
		/// </summary>
		public static int SnapTo(int value, int step)
		{
			return (int)Math.Round((double)value / step) * step;
		}

		public static float SnapTo(float value, float step)
		{
			return (float)Math.Round(value / step) * step;
		}

		/// <summary>
		/// How many multiples of period lie in (from, to], e.g. from 50 to 130 with period 60 is 2.
		/// </summary>
		public static int CountIntervals(float from, float to, float period)
		{
			return (int)(Math.Floor(to / period) - Math.Floor(from / period));
		}

		/// <summary>
		/// Whether hour lies in [from, to); when from is after to the interval wraps past midnight,
		/// so 22 to 2 holds 23 and 1 but not 12.
		/// </summary>
		public static bool InsideDailyInterval(float hour, float from, float to)
		{
			if (from <= to)
			{
				return hour >= from && hour < to;
			}
			return hour >= from || hour < to;
		}
	}
}
