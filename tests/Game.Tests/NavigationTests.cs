/*
 * Drives menu navigation through Run commands (clicks, key presses and taps), each followed by a
 * number of frames before the checks. Which screen is open is read from whether a button path can
 * still be found. Back is the holder's back button and Options the options popup's close button,
 * so their presence stands for those screens being shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class NavigationTests : Booted
    {
        const string Back = "MenuTopLevel/Back Button", Options = "Options/Panel/Close Button";

        [Fact]
        public void BackButtonPopsAHolderAndEscapeClosesThePopupBeforeTheHolder()
        {
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 30");
            Assert.NotNull(host.Find<Button>(Back));
            Run("click Back Button", "frames 30");
            Assert.Null(host.Find<Button>(Back));

            Run("click Main Ribbon/Buttons/Start", "frames 30", "click Main Ribbon/Buttons/Options", "frames 5");
            Assert.NotNull(host.Find<Button>(Options));
            Run("key Escape", "frames 30");
            Assert.Null(host.Find<Button>(Options));
            Assert.NotNull(host.Find<Button>(Back));
            Run("key Escape", "frames 30");
            Assert.Null(host.Find<Button>(Back));
        }

        [Fact]
        public void CtrlClickCancelsLikeEscape()
        {
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 30");
            // With left Control held, a tap at an arbitrary point pops the holder just as Escape
            // does in the test above.
            Input.SetKey(KeyCode.LeftControl, true);
            Run("tap 100 100", "frames 30");
            Assert.Null(host.Find<Button>(Back));
        }
    }
}
