/*
 * Defines settings types: starting amounts for unlimited mode, the kinds of UI ribbon buttons and
 * their callbacks, and how heatmap settings update.
 */
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Assets;

namespace Game.Services.Settings
{
	/// <summary>
	/// In a default UnlimitedModeDef, every amount is 0.
	/// </summary>
	public struct UnlimitedModeDef
	{
		public int cash;
		public int prestige;
		public int buzz;
		public int influence;
	}

	public enum UIButtonType
	{
		/// Ribbon section/tab that triggers a gameplay ribbon.
		ribbon    = 0,
		/// Ribbon section/tab that triggers a callback.
		callback  = 1,

		/// Virtual template button that shows up in gameplay ribbons.
		template  = 2
	}

	public enum UIRibbonCallbackType
	{
		Bulldoze       = 0,
		UtilAdd        = 1,
		UtilRemove     = 2,
		UtilCloset     = 3,
		Floor          = 4,
		Elevator       = 5,
		Services       = 6,
		Vending        = 7,
		Wallpaper      = 8,
		Lobby          = 9,
	}

	/// <summary>
	/// None is 2, not 0, so an unset HeatmapSettingsUpdateType reads as Default, not as None.
	/// </summary>
	public enum HeatmapSettingsUpdateType
	{
		Default = 0,
		Special = 1,
		None    = 2
	}
}
