/*
 * Names the heatmap kinds and holds one heatmap's values together with a default value.
 */
using UnityEngine;

namespace Game.Session.Board
{
	public  enum HeatmapType
	{
		floorHeatmap    = 0,
		elevatorHeatmap = 1,
		trafficHeatmap  = 2,
		trafficTodayHeatmap  = 3,
		satisfactionHeatmap = 4,
		profitabilityHeatmap = 5,
		uglinessHeatmap = 6,
		prettinessHeatmap = 7,
		aestheticsHeatmap = 8,
		noiseHeatmap = 9,
		smellHeatmap = 10,
		grimeHeatmap = 11,
		trashHeatmap = 12,
		hotelOccHeatmap = 13,
		hotelCleanHeatmap = 14,
		/// <summary>
		/// DISABLED takes the value 15, one past the last real heatmap.
		/// </summary>
		DISABLED,
	}

	public struct HeatmapData
	{
		public HeatmapType type;
		public float defaultValue;
		/// <summary>
		/// Arrays are reference types, so copying a HeatmapData struct shares the same values
		/// array.
		/// </summary>
		public float[] values;
	}

}
