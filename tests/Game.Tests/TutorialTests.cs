// Tutorials: the menu's cards, a tutorial session and its script, the completion kept in player progress.
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : Booted
    {
        /// <summary>
        /// card is the one-based tutorial card, and 120 frames give the tutorial session time to
        /// open.
        /// </summary>
        void StartTutorial(int card)
        {
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Tutorials/Button", "frames 5", "click Card/Button #" + card, "frames 120");
        }

        [Fact]
        public void BasicsRunsItsScriptToTheEndAndUnlocksTheNextCard()
        {
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Tutorials/Button", "frames 5");
            Assert.Contains("Card/Button [button, locked]", host.Dump()); // "next" needs basics done
            Run("click Card/Button #1", "frames 120");
            Assert.Contains("ScenarioIntroPopup/Panel/Text \"Welcome! Open the build ribbon", host.Dump());
            Run("click ScenarioIntroPopup/Panel/Ok Button", "frames 10");
            var tut = Game.serv.tutorial;
            // After the intro, the tutorial points at the build ribbon with an arrow, a highlight
            // and a mask.
            Assert.True(tut.IsShowingArrow && tut.IsShowingHighlight && tut.IsShowingMask);
            Run("click Back Button/Button", "frames 30", "click Contents/floors", "frames 30", "click Contents/floor", "frames 30");
            // Once the floor tool is picked, the mask and arrow are gone and only the highlight
            // remains.
            Assert.False(tut.IsShowingMask || tut.IsShowingArrow);
            Assert.Contains("TutorialTopCenterInfo/Text \"Drag along the highlighted row", host.Dump());
            // Dragging floor from x=-3 to 2 on row 0 and confirming completes the step and clears
            // the highlight.
            Run("drag " + At(-3, 0) + " " + At(2, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 10");
            Assert.False(tut.IsShowingHighlight);
            Assert.Contains("TutorialMiddleCenterInfo/Text \"Well done!", host.Dump());
            Run("click TutorialMiddleCenterInfo/Button", "frames 30");
            // Closing the final message ends the tutorial and the session, leaving Game.ctx null,
            // and basics: 1 is written to gameplay.sion in the data folder.
            Assert.False(tut.IsAnyRunning);
            Assert.Null(Game.ctx);
            Assert.Contains("basics: 1", File.ReadAllText(Path.Combine(Data, "gameplay.sion")));

            // After a restart no card is locked, so the completion is read back from player
            // progress.
            host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Tutorials/Button", "frames 5");
            Assert.DoesNotContain("locked", host.Dump());
        }

        [Fact]
        public void NextStepsRunsItsScriptOnTheBuildingAndAllTutorialsDoneIsAnAchievement()
        {
            Start();
            // Basics is completed first, because the second card stays locked until it is done.
            StartTutorial(1);
            Run("click ScenarioIntroPopup/Panel/Ok Button", "frames 10");
            Run("click Back Button/Button", "frames 30", "click Contents/floors", "frames 30", "click Contents/floor", "frames 30",
                "drag " + At(-3, 0) + " " + At(2, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 10",
                "click TutorialMiddleCenterInfo/Button", "frames 30");

            var host = Start();
            StartTutorial(2);
            // Card 2 starts the tutorial whose id is next.
            Assert.Equal("next", Game.serv.tutorial.CurrentRunningId);
            Assert.Contains("ScenarioIntroPopup/Panel/Text \"This building has floors", host.Dump());
            Run("click ScenarioIntroPopup/Panel/Ok Button", "frames 10");
            Assert.Contains("TutorialTopCenterInfo/Text \"Open the build ribbon, then Offices", host.Dump());
            Pick("offices", "office-small");
            Assert.True(Game.serv.tutorial.IsShowingHighlight);
            Assert.Contains("TutorialTopCenterInfo/Text \"Tap the highlighted floor", host.Dump());
            Run("tap " + At(-3, 1), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 10");
            Assert.False(Game.serv.tutorial.IsShowingHighlight);
            // Looks up the entity through the unit id of the grid cell at (-3,1); it must be the
            // small office.
            Assert.Equal("office-small", Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new Session.Board.GridPos(-3, 1)).unitId).config.template);
            Assert.Contains("TutorialTopCenterInfo/Text \"Builders will put it up", host.Dump());
            Assert.True(Game.serv.tutorial.IsShowingArrow);
            // Top speed lets the builders finish, and the final button ends the session and
            // records next: 1.
            Run("click HUDClock/Time/Buttons/SpeedButton3", "frames 10", "click TutorialMiddleCenterInfo/Button", "frames 30");
            Assert.Null(Game.ctx);
            Assert.Contains("next: 1", File.ReadAllText(Path.Combine(Data, "gameplay.sion")));
            // With both tutorials done, the ach-tutorials achievement is logged and no
            // achievement-count mismatch is reported.
            Assert.Contains("[stats] achievement id=ach-tutorials", Log.ToString());
            Assert.DoesNotContain("Unexpected number of achievements", Log.ToString());
        }

        [Fact]
        public void QuicksaveIsRefusedDuringTheTutorial()
        {
            Start();
            StartTutorial(1);
            // F5 during basics is refused: the tutorial keeps running, no save file is written and
            // the log names the tutorial.
            Run("click ScenarioIntroPopup/Panel/Ok Button", "frames 10", "key F5", "frames 30");
            Assert.True(Game.serv.tutorial.IsAnyRunning);
            Assert.Empty(Directory.GetFiles(Path.Combine(Data, "Saves")));
            Assert.Contains("Autosave not available during the tutorial named basics", Log.ToString());
        }
    }
}
