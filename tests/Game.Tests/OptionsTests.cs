/*
 * Drives the options popup from the main menu and checks what reaches disk and the next start.
 * prefs.sion holds music volume, language, time format and autosave. The quality level is applied
 * after a confirmed quit, and gameplay.sion holds the one-time hints. Each test calls Start again
 * after changing options, so the second run shows what the first one saved.
 */
using System.IO;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class OptionsTests : Booted
    {
        const string Open = "click Main Ribbon/Buttons/Options";

        [Fact]
        public void ChangedOptionsAreSavedOnCloseAndReadOnTheNextStart()
        {
            Start();
            // Dropdown index 1 selects German for language and 24-hour time for the time format,
            // as read back below; toggling autosave turns it off.
            Run(Open, "frames 10", "slider Sound/Music Slider 0.3", "dropdown Game/Language Dropdown 1", "frames 5",
                "dropdown Game/Time Dropdown 1", "toggle Game/Autosave Toggle", "click Panel/Close Button", "frames 5");
            var prefs = File.ReadAllText(Path.Combine(Data, "prefs.sion"));
            Assert.Contains("langid: \"de\"", prefs);
            Assert.Contains("autosave: false", prefs);
            Assert.Contains("timeformat: \"Time24h\"", prefs);

            var host = Start();
            // The version label is localized at start, so the saved language was read.
            Assert.Contains("Version \"Spielversion 1.0.12", host.Dump());
            Run(Open, "frames 10");
            // The slider value is compared to three decimal places.
            Assert.Equal(0.3f, host.Find<Slider>("Sound/Music Slider").value, 3);
            Assert.Contains("Label \"24 Stunden\"", host.Dump());
        }

        [Fact]
        public void QualityChangeAsksThenQuitsAndAppliesAtTheNextStart()
        {
            var host = Start();
            Run(Open, "frames 10", "dropdown Graphics/Quality Dropdown 2", "frames 3", "click Panel/Cancel Button", "frames 5");
            Assert.DoesNotContain("The game must restart", host.Dump());
            Run("dropdown Graphics/Quality Dropdown 2", "frames 3");    // a cancelled choice can be made again
            Assert.Contains("The game must restart", host.Dump());
            // Quit stays false while the restart question is open and turns true only after Ok.
            Assert.False(host.Quit);
            Run("click Panel/Ok Button", "frames 5");
            Assert.True(host.Quit);

            Start();
            // The new run reads back the level chosen in the previous one.
            Assert.Equal(2, UnityEngine.QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void HintResetKeepsTheHintsOnCancelAndSavesTheClearOnOk()
        {
            var progress = Path.Combine(Data, "gameplay.sion");
            Directory.CreateDirectory(Data);
            // Seeds a progress file with one hint, h1, before Start reads it; Cancel must keep it
            // and Ok must remove it from the file.
            File.WriteAllText(progress, "{class: \"Game.Services.Filesystem.GameplayProgressFile\" onetimehints: {h1: true}}");
            Start();
            Run(Open, "frames 10", "click Game/Hint Reset Button", "frames 3", "click Panel/Cancel Button", "frames 3");
            Assert.Contains("h1", File.ReadAllText(progress));
            Run("click Game/Hint Reset Button", "frames 3", "click Panel/Ok Button", "frames 3");
            Assert.DoesNotContain("h1", File.ReadAllText(progress));
        }
    }
}
