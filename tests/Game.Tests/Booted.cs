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

        /// A button of a sub-ribbon of the build ribbon.
        public void Pick(string ribbon, string button)
        {
            Run("click Back Button/Button", "frames 30", "click Contents/" + ribbon, "frames 30", "click Contents/" + button, "frames 10");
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
}
