/*
 * Holds the tower measurement constants, the per-cell grid data that heatmaps sample, and the
 * floor and endcap kinds a cell can have.
 */
using UnityEngine;
using Game.Services;

namespace Game.Session.Board
{
	public static class BuildingConstants
	{
		/// <summary>
		/// Each size is a whole number in each unit, so conversions are multiplications; for
		/// example, 12 floors give 156 feet or 48 meters.
		/// </summary>
		public const int FEET_PER_FLOOR        = 13;
		public const int METERS_PER_FLOOR      = 4;
		public const int FEET_PER_TILE         = 9;
		public const int M_PER_TILE            = 3;
		/// <summary>
		/// The thresholds rise from 4 to 12 to 40 floors, so a tower of 12 to 39 floors meets the
		/// highrise minimum but not the skyscraper one.
		/// </summary>
		public const int MIN_FLOORS_MIDRISE    = 4;
		public const int MIN_FLOORS_HIGHRISE   = 12;
		public const int MIN_FLOORS_SKYSCRAPER = 40;
	}

	///
	/// Holds a copy of floorGrid data for heatmap accessing (heatmaps are usually
	/// sampled more often than heatmap overlay is refreshed)
	///
	public struct GridCellData
	{
		public bool hasFloor;
		public FloorType floorType;
		public Endcap cap;
		public int unitId;
		public int wallId;
	};
	public enum FloorType
	{
		Default         = 0,
		Skybridge       = 1,
		RooftopUnit     = 2,
		/// <summary>
		/// The tall lobby parts sit apart at 30 to 32: bottom, middle and top.
		/// </summary>
		TallLobbyBottom	= 30,
		TallLobbyMiddle = 31,
		TallLobbyTop	= 32,
	}
	public enum Endcap : int
	{
		None      =  0,
		Left      =  1,
		Right     =  2,
		Both      =  3,
		TopLeft   = 10,
		TopRight  = 11,
		TopMiddle = 12,
		TopBoth   = 13,
		LTopLeft  = 20,
		LTopRight = 21,
		LTopBoth  = 22,
		BasementPylon = 30,
	}
}
