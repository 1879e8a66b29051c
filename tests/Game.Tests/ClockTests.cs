/*
 * Drives a booted session through UI commands and checks how the sim clock moves. Each speed
 * setting is measured as the sim seconds that pass over 60 frames. The second test checks that
 * midnight raises the day count and shows a budget popup, which keeps the clock still until it is
 * closed.
 */
using Xunit;

namespace Game.Tests
{
    public class ClockTests : Booted
    {
        const string Speed = "click Canvas/HUDClock/Time/Buttons/SpeedButton";

        static float Now { get { return Game.ctx.clock.elapsedSimSeconds; } }

        /// <summary>
        /// Runs the given commands first, then measures the sim-second gain across exactly 60
        /// frames. A speed change made by the commands is therefore already in effect for the whole
        /// measurement.
        /// </summary>
        float Advance(params string[] commands)
        {
            Run(commands);
            float before = Now;
            Run("frames 60");
            return Now - before;
        }

        [Fact]
        public void SpeedButtonsAndKeysPauseRunAndFastForwardTheClock()
        {
            StartSession();
            Assert.Contains("TimeText \"8:04 am\"", Host.Dump());
            Assert.Equal(1f, Advance(), 2);
            Assert.Equal(0f, Advance(Speed + "1"));
            Assert.Equal(1f, Advance(Speed + "2"), 2);
            Assert.Equal(10f, Advance(Speed + "3"), 2);
            Assert.Contains("TimeText \"8:16 am\"", Host.Dump());
            Assert.Equal(0f, Advance("key Space"));
            Assert.Equal(1f, Advance("key Alpha1"), 2);
            Assert.Equal(10f, Advance("key Alpha2"), 2);
        }

        [Fact]
        public void MidnightStartsDayOneAndItsBudgetPopupPausesUntilClosed()
        {
            StartSession();
            Run(Speed + "3", "frames 5820");
            Assert.Equal(1, Game.ctx.clock.currentDayNumber);
            Assert.Contains("Canvas/BudgetPopup", Host.Dump());
            Assert.Equal(0f, Advance());
            Run("click Canvas/BudgetPopup/Panel/Close Button");
            Assert.False(Game.ctx.clock.paused);
            Assert.True(Advance("frames 60") > 0);
            Assert.DoesNotContain("Double spend", Log.ToString());
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
