/*
 * Checks the main menu's buttons and version text after a start, and that each start reads and
 * rewrites the session count kept in prefs.sion.
 */
using System.IO;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests : Booted
    {
        [Fact]
        public void StartShowsTheMainMenuAndASecondStartReadsThePreferences()
        {
            var host = Start();
            Assert.NotNull(host.Find<Button>("Main Ribbon/Buttons/Start"));
            Assert.NotNull(host.Find<Button>("Main Ribbon/Buttons/Options"));
            Assert.Null(host.Find<Button>("Main Ribbon/Buttons/Continue"));
            Assert.Null(host.Find<Button>("Main Ribbon/Buttons/Quit"));
            Assert.Contains("1.0.12.v20190114", host.Dump());
            Assert.Contains("session: 1", File.ReadAllText(Path.Combine(Data, "prefs.sion")));

            // Nothing resets the data folder between the two starts, so the second Start reads the
            // file the first one wrote and raises the count from 1 to 2.
            Start();
            Assert.Contains("session: 2", File.ReadAllText(Path.Combine(Data, "prefs.sion")));
        }
    }
}
