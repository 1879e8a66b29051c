/*
 * Handles two steps of new-game setup. NewGameHolder fills three prefab cards, named 1 to 3, from
 * the first three startup settings, and a click pushes a LotSizeHolder carrying that choice.
 * LotSizeHolder maps its three size cards to board definitions and pushes a SummaryCard with both
 * the startup and the board.
 */
using Game.Services;
using Game.Services.Settings;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Menu
{
	public class NewGameHolder: MainMenuHolder
	{
		public NewGameHolder(MainMenuDialog menu): base(UIPrefab.MenuNewGame, menu) {}

		protected override void InitializeGameObject()
		{
			base.InitializeGameObject();

			var starts = serv.globals.settings.newgame.startup;
			// Needs at least three startup entries; card "1" takes index 0, "2" takes index 1 and
			// "3" takes index 2.
			MakeCard("1", starts[0]);
			MakeCard("2", starts[1]);
			MakeCard("3", starts[2]);
		}

		private void MakeCard(string name, StartupSettings settings)
		{
			var card = UIUtil.GetChild(_cards, name);
			var title = UIUtil.GetTextMesh(card, "Title");
			title.text = Loc.Get(settings.locname);
			var desc = UIUtil.GetTextMesh(card, "Description");
			desc.text = Loc.Get(settings.locdesc);

			var button = UIUtil.GetButton(card, "Button");
			// Each lambda captures its own settings argument, so each card starts setup with its
			// own startup.
			button.onClick.SetListener(()=>OnGameClick(settings));
		}

		private void OnGameClick(StartupSettings startup)
		{
			PushToMenu(new LotSizeHolder(_menu, startup));
		}
	}

	public class LotSizeHolder : MainMenuHolder
	{
		private StartupSettings _startup;

		public LotSizeHolder(MainMenuDialog menu, StartupSettings startup): base(UIPrefab.MenuLotSize, menu) { _startup = startup; }

		protected override void InitializeGameObject()
		{
			base.InitializeGameObject();

			var boards = serv.globals.settings.newgame.boards;

			// Board order differs from card order: Standard uses boards[0], Narrow boards[1], and
			// Short and Wide boards[2]. All three entries must exist.
			UIUtil.GetButton(_cards, "Narrow/Button").onClick.AddListener(()=>OnSizeClick(boards[1]));
			UIUtil.GetButton(_cards, "Standard/Button").onClick.AddListener(()=>OnSizeClick(boards[0]));
			UIUtil.GetButton(_cards, "Short and Wide/Button").onClick.AddListener(()=>OnSizeClick(boards[2]));
		}

		private void OnSizeClick(BoardDefinition board)
		{
			PushToMenu(new SummaryCard(_menu, _startup, board));
		}
	}
}
