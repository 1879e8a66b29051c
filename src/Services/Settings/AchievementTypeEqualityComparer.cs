/*
 * Compares AchievementType keys without boxing, for dictionaries keyed by achievement type.
 */
using System.Collections.Generic;

namespace Game.Services.Settings
{
	public class AchievementTypeEqualityComparer : IEqualityComparer<AchievementType>
	{
		public bool Equals(AchievementType x, AchievementType y)
		{
			return x == y;
		}

		public int GetHashCode(AchievementType obj)
		{
			return (int)obj;
		}
	}
}
