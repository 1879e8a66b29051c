// Save and load: HUD quit saves and returns to the menu, Continue loads it back with a loading
// percentage; the Load list deletes a save.
using System.IO;
using System.Linq;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class SaveLoadTests : Booted
    {
        /// <summary>
        /// Presses Quit on the HUD clock and confirms the popup; the tests below expect the session
        /// saved and the main menu shown.
        /// </summary>
        void QuitWithSave()
        {
            Run("click Canvas/HUDClock/Quit", "frames 5", "click OKCancelPopup/Panel/Ok Button", "frames 10");
        }

        [Fact]
        public void QuitSavesAndContinueLoadsTheSameSession()
        {
            StartSession();
            // A cash change of -12345 marks this session so the loaded one can be told apart:
            // 2000000 - 12345 = 1987655.
            G.ctx.sim.player.DoAdd(-12345, Session.Sim.Reason.OtherOpx);
            int count = G.ctx.entityman.GetAllEntities().Count();
            float time = G.ctx.clock.elapsedSimSeconds;
            QuitWithSave();
            Assert.True(File.Exists(Path.Combine(Data, "Saves", "MyTower.sion")));
            // After the save, the main menu offers Load.
            Assert.Contains("Main Ribbon/Buttons/Load", Host.Dump());

            Run("click Main Ribbon/Buttons/Continue");
            var dumps = "";
            // Dumps every frame, for up to 60 frames, until the context is initialized, so a
            // loading percentage shown in any frame is caught.
            for (int i = 0; i < 60 && !G.ctx.Initialized; i++) { Run("frames 1"); dumps += Host.Dump(); }
            Assert.Matches("LoadingPopup/Panel/Title \"Loading saved game [0-9]+%\"", dumps);
            Assert.Equal("MyTower", G.ctx.scenario.bldgname);
            Assert.Equal(count, G.ctx.entityman.GetAllEntities().Count());
            Assert.Equal(2000000 - 12345, (int)G.ctx.sim.player.cash);
            // Simulated time comes back within 0.1 of the saved value.
            Assert.InRange(G.ctx.clock.elapsedSimSeconds, time, time + 0.1f);
            Run("frames 70");
            // After 70 frames the HUD shows the marked balance, 1,987,655.
            Assert.Contains("MoneyButton/Text \"1,987,655\"", Host.Dump());
            Assert.DoesNotContain("Error", Log.ToString());
        }

        // what a save keeps: the placed entities and the people, by id and template
        static string[] Saved()
        {
            // Sorted, so the comparison ignores the order in which entities are listed; peeps
            // count whether or not they are placed.
            return G.ctx.entityman.GetAllEntities().Where(e => e.components.peep != null || e.data.placement != null && e.data.placement.inserted)
                .Select(e => e.id + " " + e.config.template).OrderBy(s => s).ToArray();
        }

        void SetQuality(int level)
        {
            // Chooses a quality level and confirms the restart question with Ok.
            Run("click Main Ribbon/Buttons/Options", "frames 10", "dropdown Graphics/Quality Dropdown " + level, "frames 3", "click Panel/Ok Button", "frames 5");
        }

        [Fact]
        public void LoadInANewRunKeepsEverySavedEntity()
        {
            // The session is saved under quality 0 and loaded under quality 5, so the check shows
            // a different quality loses no saved entity.
            Start(30);
            SetQuality(0);
            StartSession();
            Pick("floors", "floor");
            // Floor from -3 to 2 on row 1 adds placed entities beyond the starting board to
            // compare.
            Run("drag " + At(-3, 1) + " " + At(2, 1), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            var saved = Saved();
            QuitWithSave();
            SetQuality(5);

            Start(30);
            Run("click Main Ribbon/Buttons/Continue", "frames 120");
            Assert.Equal(saved, Saved());
            Assert.DoesNotContain("Error", Log.ToString());
        }

        [Fact]
        public void TheLoadListDeletesASave()
        {
            StartSession();
            QuitWithSave();
            // Deleting from the Load list asks first; after Ok, both the file and its row are
            // gone.
            Run("click Main Ribbon/Buttons/Load", "frames 5", "click MyTower/Delete Button", "frames 5",
                "click OKCancelPopup/Panel/Ok Button", "frames 5");
            Assert.False(File.Exists(Path.Combine(Data, "Saves", "MyTower.sion")));
            Assert.DoesNotContain("Contents/MyTower", Host.Dump());
        }
    }
}
