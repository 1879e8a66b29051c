// Tutorials: the menu's cards, a tutorial session and its script, the completion kept in player progress.
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : Booted
    {
        void StartBasics()
        {
            Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Tutorials/Button", "frames 5", "click Card/Button", "frames 120");
        }

        [Fact]
        public void BasicsRunsItsScriptToTheEndAndUnlocksTheNextCard()
        {
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Tutorials/Button", "frames 5");
            Assert.Contains("Card/Button [button, locked]", host.Dump()); // "next" needs basics done
            Run("click Card/Button", "frames 120");
            Assert.Contains("ScenarioIntroPopup/Panel/Text \"Welcome! Open the build ribbon", host.Dump());
            Run("click ScenarioIntroPopup/Panel/Ok Button", "frames 10");
            var tut = Game.serv.tutorial;
            Assert.True(tut.IsShowingArrow && tut.IsShowingHighlight && tut.IsShowingMask);
            Run("click Back Button/Button", "frames 30", "click Contents/floors", "frames 30", "click Contents/floor", "frames 30");
            Assert.False(tut.IsAnyRunning || tut.IsShowingMask || tut.IsShowingArrow);
            Assert.Null(Game.ctx);
            Assert.Contains("basics: 1", File.ReadAllText(Path.Combine(Data, "gameplay.sion")));

            host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Tutorials/Button", "frames 5");
            Assert.DoesNotContain("locked", host.Dump());
        }

        [Fact]
        public void QuicksaveIsRefusedDuringTheTutorial()
        {
            StartBasics();
            Run("click ScenarioIntroPopup/Panel/Ok Button", "frames 10", "key F5", "frames 30");
            Assert.True(Game.serv.tutorial.IsAnyRunning);
            Assert.Empty(Directory.GetFiles(Path.Combine(Data, "Saves")));
            Assert.Contains("Autosave not available during the tutorial named basics", Log.ToString());
        }
    }
}
