/*
 * Cost of consultant upgrades in favors: the first one costs firstcost, each later one the last
 * cost times costmultiplier (times the upgrade's own multiplier), rounded.
 */
using Game.Systems.Values;
using Game.Util;

namespace Game.Services.Settings
{
	public class FavorsSettings
	{
		public GameStateModifierConfig firstcost = new GameStateModifierConfig();
		public GameStateModifierConfig costmultiplier = new GameStateModifierConfig();

		public int RoundCost(float cost)
		{
			int rounding = cost < 500 ? 5 : 10;
			return (int)MathUtil.SnapTo(cost, rounding);
		}
	}
}
