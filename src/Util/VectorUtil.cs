/*
 * Vector helpers that return a changed copy: one component replaced, or an offset added.
 */
using UnityEngine;

namespace Game.Util
{
	public static class VectorUtil
	{
		public static Vector3 SetX(this Vector3 v, float x)
		{
			return new Vector3(x, v.y, v.z);
		}

		public static Vector3 SetZ(this Vector3 v, float z)
		{
			return new Vector3(v.x, v.y, z);
		}

		public static Vector2 Add(this Vector2 v, float x, float y)
		{
			return new Vector2(v.x + x, v.y + y);
		}
	}
}
