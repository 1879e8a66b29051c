// Docks: a loading dock gives the storage room a bay and the room's delivery worker comes to it.
// Unlimited: a new game with the toggle on has the cheats' cash and tokens and starts a golden age.
using System.Linq;
using Game.Session.Entities;
using Game.Session.Sim;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class DocksCheatsTests : SimBooted
    {
        [Fact]
        public void ADockGivesTheStorageRoomABayAndItsDeliveryWorkerComes()
        {
            StartSession();
            Place("tools", "dock-loading", -3, 0);
            Place("tools", "service-storage", 2, 0);
            var storage = UnitAt(2, 0);
            Assert.Equal("service-storage", storage.config.template);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            Entity worker = null;
            // Polls until some delivery peep exists and stands in a cell of the storage unit. The
            // assignment inside the lambda keeps that peep in worker for the asserts after the
            // loop. While the peep has no grid cell, the null-conditional gives null, which never
            // equals the storage id.
            Assert.True(RunUntil(() => (worker = G.ctx.entityman.GetCachedPeepEntitiesUnsafe().FirstOrDefault(p => p.config.template == "peep-delivery")) != null
                && G.ctx.board.grid.FindGridCellOrNull(worker)?.unitId == storage.id, 24));
            Assert.Equal(storage.id, worker.data.peep.workid);
            Assert.True(storage.components.dock.consumerHasBayAssigned);
            // Speed button 1 stops the sim before the dock at -3 is tapped, so the bay count is
            // read while nothing moves.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton1", "tap " + At(-3, 0), "frames 10");
            Assert.Contains("Epilogue/Other Text \"Loading bays: 1 of 2 in use, 1 free\"", Host.Dump());
            Assert.DoesNotContain("Error", Log.ToString());
        }

        [Fact]
        public void AnUnlimitedGameHasItsCashAndTokensAndStartsAGoldenAge()
        {
            ToNewGameSummary();
            // The toggle only changes the new-game summary, which the label text confirms before
            // Ok starts the game.
            Run("toggle Unlimited/Unlimited Toggle", "frames 5");
            Assert.Contains("Unlimited/Label \"Unlimited money: on\"", Host.Dump());
            Run("click Ok Panel/Ok Button", "frames 300");
            string dump = Host.Dump();
            Assert.Contains("MoneyButton/Text \"100,000,000\"", dump);
            Assert.Contains("Ratings/Buzz/Text \"1,000 buzz\"", dump);
            Assert.Contains("Ratings/Favors/Text \"1,000 favors\"", dump);
            // Opening the buzz rating and pressing the card's button starts the press golden age.
            // It takes 100 of the 1,000 starting buzz, leaving the 900 asserted below.
            Run("click Canvas/HUDClock/Ratings/Buzz", "frames 10",
                "click GoldenAgePopup/Panel/Scroll View/Contents/CollapsingCard/Card/Description/Contents/Button", "frames 5");
            Assert.Equal("ga-press", G.ctx.sim.goldenage.GetActiveAgeIdOrNull());
            Assert.Equal(900, G.ctx.sim.player.GetTokens(TokenType.Buzz));
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
