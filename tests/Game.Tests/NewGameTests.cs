// New game from the main menu: startup card, lot size, summary, then the session's starting board and HUD.
using System.IO;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class NewGameTests : Booted
    {
        [Fact]
        public void NewGameStartsASessionWithTheStartingBoardAndHUD()
        {
            ToNewGameSummary();
            // Typing a name and confirming starts the session; the 300 frames pass before the
            // checks read the session context.
            Run("type Name Panel/Name Text MyTower", "click Ok Panel/Ok Button", "frames 300");

            Assert.Equal("MyTower", G.ctx.scenario.bldgname);
            // Each of these templates must exist exactly once on the starting board and be
            // inserted into the grid, not just created.
            foreach (var t in new[] { "path-stairs", "support-construction", "closet-powermeter-l1", "closet-electrical", "spawner-busstop" })
            {
                var set = G.ctx.entityman.GetCachedEntitiesByTemplateUnsafe(t);
                Assert.True(set != null && set.Count == 1, t);
                foreach (var e in set) Assert.True(e.data.placement.inserted, t);
            }
            // The cell at (0, -1), below the ground row, must already carry floor.
            Assert.True(G.ctx.board.grid.FindGridCell(new Session.Board.GridPos(0, -1)).hasFloor);
            // With nothing picked, the top of the input stack must be the default mode.
            Assert.IsType<Session.Input.DefaultInputMode>(G.serv.input.Peek());
            // The clock is read before 120 more frames so the check below shows simulated time
            // moving on its own.
            var clock = G.ctx.clock.elapsedSimSeconds;
            var dump = Host.Dump();
            // The open quote and "8:0" match any time from 8:00 to 8:09, so a few ticked minutes
            // don't break the check.
            Assert.Contains("HUDClock/Time/Clock/TimeText \"8:0", dump);
            Assert.Contains("HUDClock/Financials/MoneyButton/Text \"2,000,000\"", dump);
            Run("frames 120");
            Assert.True(G.ctx.clock.elapsedSimSeconds > clock);
            Assert.DoesNotContain("Error", Log.ToString());
        }

        [Fact]
        public void ANameThatIsAlreadyASaveIsRefused()
        {
            ToNewGameSummary();
            // Only the file name in Saves matters here; the refusal shows right after typing,
            // without pressing Ok.
            File.WriteAllText(Path.Combine(Data, "Saves", "Old Tower.sion"), "{}");
            Run("type Name Panel/Name Text Old Tower", "frames 5");
            Assert.Contains("A tower named Old Tower exists already.", Host.Dump());
        }
    }
}
