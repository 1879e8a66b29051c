// Boots the game the way the Player does, in a fresh folder of its own, for each test; ends it as its own quit does.
using System;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class Booted : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Log = new StringWriter();
        public Host Host;

        public Host Start(int frames = 60)
        {
            Host?.End();
            Host = new Host(Data, Log);
            Host.Boot();
            Host.Frames(frames);
            return Host;
        }

        /// The main menu's way to the new game summary: startup card 1, standard lot.
        public Host ToNewGameSummary()
        {
            var host = Start(30);
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click New Game/Button", "frames 5",
                "click 1/Button", "frames 5", "click Standard/Button", "frames 5");
            return host;
        }

        /// A new game named MyTower, a few game minutes in. Its seed, which the summary draws from the clock, is set as a
        /// scenario's is, before the session has drawn anything, so that each run draws the same.
        public Host StartSession()
        {
            var host = ToNewGameSummary();
            Run("type Name Panel/Name Text MyTower", "click Ok Panel/Ok Button");
            global::Game.Game.ctx.scenario.rngseed = 1;
            Run("frames 300");
            return host;
        }

        /// The hotels pack bought at the main menu's store (its second card), billing paid while the store takes the payment.
        public void BuyHotels()
        {
            Start();
            Run("click Main Ribbon/Buttons/DLC", "frames 40", "click Cards/PurchaseCard/Card/Button #2", "frames 10");
            UnityEngine.Purchasing.StandInBilling.Paid = true;
            try { Run("click Panel/Ok Button", "frames 10"); }
            finally { UnityEngine.Purchasing.StandInBilling.Paid = false; }
        }

        public static int Cash { get { return (int)global::Game.Game.ctx.sim.player.cash; } }

        /// The screen point at the middle of a board cell.
        public static string At(int x, int y)
        {
            UnityEngine.Vector3 a = UnityEngine.Camera.main.WorldToScreenPoint(global::Game.Game.ctx.board.grid.GridPosFToWorldPos(
                new global::Game.Session.Entities.GridPosF(x + 0.5f, y + 0.5f)));
            return FormattableString.Invariant($"{a.x} {a.y}");
        }

        public static global::Game.Session.Board.GridCell Cell(int x, int y) { return global::Game.Game.ctx.board.grid.FindGridCellOrNull(new global::Game.Session.Board.GridPos(x, y)); }

        /// The unit on a board cell, or null.
        public static global::Game.Session.Entities.Entity UnitAt(int x, int y) { return global::Game.Game.ctx.entityman.Find(Cell(x, y).unitId); }

        /// Whether the floor on a board cell is there and built.
        public static bool Built(int x, int y)
        {
            var c = Cell(x, y);
            return c.hasFloor && !global::Game.Game.ctx.entityman.Find(c.wallId).components.placement.NeedsToBeBuilt();
        }

        /// A button of a sub-ribbon of the build ribbon.
        public void Pick(string ribbon, string button)
        {
            Run("click Back Button/Button", "frames 30", "click Contents/" + ribbon, "frames 30", "click Contents/" + button, "frames 10");
        }

        /// A template of a build ribbon placed on the cell x, y (see PlaceAt).
        public bool Place(string ribbon, string template, int x, int y)
        {
            Pick(ribbon, template);
            return PlaceAt(x, y);
        }

        /// Taps the cell x, y in a placement and confirms it (see Confirm).
        public bool PlaceAt(int x, int y)
        {
            Run("tap " + At(x, y), "frames 5");
            return Confirm();
        }

        /// Drags over row y from column x1 to x2 with a button of a build ribbon, up to the placement's confirmation.
        public void DragOver(string ribbon, string button, int x1, int x2, int y)
        {
            Pick(ribbon, button);
            Run("drag " + At(x1, y) + " " + At(x2, y), "frames 5");
        }

        /// The drag over row y, confirmed (see Confirm).
        public bool Drag(string ribbon, string button, int x1, int x2, int y)
        {
            DragOver(ribbon, button, x1, x2, y);
            return Confirm();
        }

        /// Confirms the placement, then leaves it and closes the build ribbon once it is back at its top; false when the
        /// spot is refused: nothing to confirm, the requirement's hint shown.
        public bool Confirm()
        {
            if (Host.Find<UnityEngine.UI.Button>("HUDPlacementConfirmation/Ok Button") == null) return false;
            Run("click HUDPlacementConfirmation/Ok Button", "frames 5", "key Escape", "frames 5");
            if (Host.Dump().Contains("Back Button/Button/Text \"Close\"")) Run("click Back Button/Button", "frames 30");
            return true;
        }

        public void Run(params string[] commands)
        {
            foreach (var c in commands) Host.Execute(c);
        }

        public void Dispose()
        {
            Host?.End();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }

    /// Runs of several game days: the clock's fast speed, and the budget popup closed at each midnight.
    public class SimBooted : Booted
    {
        /// Runs n frames, then closes the budget popup if midnight brought it.
        public void Frames(int n)
        {
            Run("frames " + n);
            if (Host.Find<UnityEngine.UI.Button>("BudgetPopup/Panel/Close Button") != null) Run("click BudgetPopup/Panel/Close Button");
        }

        /// Runs ten game minutes at a time until done holds; false when it did not within the hours.
        public bool RunUntil(Func<bool> done, int hours)
        {
            for (int i = 0; i < hours * 6; i++)
            {
                if (done()) return true;
                Frames(60);
            }
            return done();
        }

        /// An empty office centred on x on the ground floor, advertised; its one candidate moves in.
        public void MoveInOfficeAt(int x)
        {
            Place("offices", "office-empty", x, 0);
            Run("tap " + At(x, 0), "frames 10", "click Contents/MoveInsAdEntry", "frames 5", "click Contents/MoveInsAdEntry", "frames 10",
                "click MoveInsTenantEntry/Explanation/Contents/Select", "frames 30");
        }
    }
}
