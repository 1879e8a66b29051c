/*
 * How one heatmap updates each tick: by spreading (each neighbour's value times mul plus add, the
 * largest wins, plus a per-floor bonus), specially, or not at all; and where its daily copy goes.
 */
using Game.Session.Board;

namespace Game.Services.Settings
{
	public class HeatmapSettingsEntry
	{
		public HeatmapType type = HeatmapType.DISABLED;
		public HeatmapSettingsUpdateType update = HeatmapSettingsUpdateType.Default;
		public bool spreads;
		public int placementrefresh;
		public float addx;
		public float addy;
		public float mulx;
		public float muly;
		public float mulself = 1f;
		public float addself;
		public float floorbonus;
		public float floorbonusoffset;
		public HeatmapType dailycopyto = HeatmapType.DISABLED;
	}
}
