// Buzz and favors spent on a golden age and a consultant upgrade; the layers drawer's views; long runs.
using Game.Session.Board;
using Game.Session.Sim;
using Xunit;

namespace Game.Tests
{
    public class TokensViewsTests : Booted
    {
        /// <summary>
        /// Reads Game.ctx on every use, so it follows the session each test starts.
        /// </summary>
        static global::Game.Session.Sim.Player Player { get { return Game.ctx.sim.player; } }
        const string Card = "Scroll View/Contents/CollapsingCard/Card";

        [Fact]
        public void GoldenAgeRunsOutAndConsultantUpgradeRaisesTheLot()
        {
            StartSession();
            // Tokens are granted directly: 100 buzz and 20 favors.
            Player.IncrementTokens(TokenType.Buzz, 100);
            Player.IncrementTokens(TokenType.Favors, 20);
            // Choosing the first golden age card starts ga-press and spends all 100 buzz.
            Run("click Canvas/HUDClock/Ratings/Buzz", "frames 10", "click GoldenAgePopup/Panel/" + Card + "/Description/Contents/Button", "frames 5");
            Assert.Equal("ga-press", Game.ctx.sim.goldenage.GetActiveAgeIdOrNull());
            Assert.Equal(0, Player.GetTokens(TokenType.Buzz));
            // A full top-speed day, with its budget popup closed, plus 3000 frames is enough for
            // the golden age to end.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5820",
                "click BudgetPopup/Panel/Close Button", "frames 3000");
            Assert.False(Game.ctx.sim.goldenage.IsAnyAgeActive());

            // The lot's top is 20 beforehand; the cons-height consultant spends all 20 favors and
            // raises it to 90.
            Assert.Equal(20, Game.ctx.scenario.board.lot.top);
            Run("click Canvas/HUDClock/Ratings/Favors", "frames 10", "click ConsultantPopup/Panel/" + Card + "/Description/Contents/Button", "frames 5");
            Assert.Equal(0, Player.GetTokens(TokenType.Favors));
            Assert.True(Game.ctx.sim.consultants.IsUpgradeActive("cons-height"));
            Assert.Equal(90, Game.ctx.scenario.board.lot.top);
        }

        [Fact]
        public void HeatmapPipesRulersAndLotInfoFromTheDrawers()
        {
            StartSession();
            Run("click LayersDrawer/Toggle/Button", "click LayersDrawer/Shelf/Contents/BMaps", "toggle Maps/Scroll View/Contents/Noise", "frames 5");
            Assert.Equal(HeatmapType.noiseHeatmap, Game.ctx.board.debug.heatmaps.currentHeatmap);
            float[] noise = Game.ctx.board.heatmaps.GetHeatmap(HeatmapType.noiseHeatmap).data.values;
            // Takes the loudest cell. Its colour must be the red-to-green blend at its noise
            // value; for example, a value of 0.5 gives the colour halfway between red and green.
            // After the switch to ColorBlind it must be the blue-to-yellow blend instead.
            int loud = System.Array.IndexOf(noise, System.Linq.Enumerable.Max(noise));
            Assert.Equal(UnityEngine.Color.Lerp(UnityEngine.Color.red, UnityEngine.Color.green, noise[loud]), Game.ctx.board.debug.heatmaps.colors[loud]);
            // The preference is set directly, and two frames are run so the colours can be
            // recomputed.
            Game.serv.saveload.player.prefs.game.overlaycolors = global::Game.Services.Filesystem.GamePreferences.OverlayColors.ColorBlind;
            Run("frames 2");
            Assert.Equal(UnityEngine.Color.Lerp(UnityEngine.Color.blue, UnityEngine.Color.yellow, noise[loud]), Game.ctx.board.debug.heatmaps.colors[loud]);
            // Pipes turns the heatmap off and shows the infrastructure overlay; Grid then hides
            // that overlay and shows the lots.
            Run("click LayersDrawer/Shelf/Contents/BPipes", "frames 5");
            Assert.Equal(HeatmapType.DISABLED, Game.ctx.board.debug.heatmaps.currentHeatmap);
            Assert.True(Game.ctx.sim.infra.display.ShowingOverlay(Game.ctx.hud.layers));
            Run("click LayersDrawer/Shelf/Contents/BGrid", "frames 5");
            Assert.False(Game.ctx.sim.infra.display.ShowingOverlay(Game.ctx.hud.layers));
            Assert.True(Game.ctx.hud.lots.showing);
            Run("click DialogDrawer/Toggle/Button", "click DialogDrawer/Shelf/Contents/Building Stats", "frames 5");
            // Building Stats opens the lot info dialog, whose height detail reads 40 tiles and 20
            // floors.
            Assert.Contains("LotInfoDialog/Panel/Height Details/Numbers Right \"40 tiles\n20 floors", Host.Dump());
        }

        [Fact]
        public void ThreeFastDaysLogNoErrors()
        {
            StartSession();
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Each pass runs 8640 frames and closes the budget popup, so the game keeps going into
            // the next day.
            for (int day = 0; day < 3; day++)
                Run("frames 8640", "click BudgetPopup/Panel/Close Button");
            Run("frames 10000"); // past ten idle real minutes: the backdrop monster walks
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
