/*
 * Lists the boards and startup presets offered for a new game. Each board wraps its boundaries and
 * lot caps, and each preset carries a difficulty, starting money and economy.
 */
using System.Collections.Generic;
using Game.Session.Board;
using Game.Systems.Values;

namespace Game.Services.Settings
{
	public class LotCaps
	{
		public int floorspacemax;
		public int plazaupgradetiles;
	}

	public class BoardSettings
	{
		public BoardBoundaries board = new BoardBoundaries();
		public LotBoundaries lot = new LotBoundaries();
		public LotCaps caps = new LotCaps();
	}

	public class BoardDefinition
	{
		public string locname;
		public string locdesc;
		public BoardSettings def;
		public bool defaultChoice;
	}

	public class StartupSettings
	{
		/// <summary>
		/// The members have explicit values, so their numbers do not depend on declaration order.
		/// </summary>
		public enum Difficulty
		{
			Easy = 200,
			Standard = 100,
			Harder = 75,
			Hard = 50
		}

		public string locname;
		public string locdesc;
		public Difficulty difficulty = Difficulty.Standard;
		public int startingMoney;
		public float startingEconomy;
		public bool defaultChoice;
	}

	public class NewGameDefinitions
	{
		public List<BoardDefinition> boards;
		public List<StartupSettings> startup;
	}
}
