// Scenarios from the main menu's maps popup, and their medals kept across games.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScenarioTests : Booted
    {
        /// <summary>
        /// The pin button on the current map; clicking it opens the scenario info popup.
        /// </summary>
        const string Pin = "Current Map/Pins/ScenarioPin/Button";

        void OpenInfo()
        {
            // Start opens the menu holder, the Scenarios button opens the maps popup, and the pin
            // opens the info popup for the current map's scenario.
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Scenarios/Button", "frames 10", "click " + Pin, "frames 5");
        }

        [Fact]
        public void ScenarioStartsFromItsPinWithItsSettingsAndAPackScenarioOffersItsPack()
        {
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Scenarios/Button", "frames 10");
            // The first map is open to every builder, so its title has no buy button; paging right
            // shows the Hotel map, which needs a pack and offers Buy.
            Assert.Contains("Current Map/Title/Text \"Harbor district\nTowers by the water, open to every builder.\"", host.Dump());
            Assert.DoesNotContain("Title/Button", host.Dump());
            Run("click Current Map/Right Button", "frames 30");
            Assert.Contains("Pending Map/Title/Text \"Hotel district\nNeeds the Hotels pack.\"", host.Dump());
            Assert.Contains("Pending Map/Title/Button/Text \"Buy\"", host.Dump());
            // The pack scenario's info popup offers Buy and no Restart, so it can't be started
            // while unbought.
            Run("click Pending Map/Pins/ScenarioPin/Button", "frames 5");
            Assert.Contains("Title \"Grand Hotel\"", host.Dump());
            Assert.Contains("Buy Button/Text \"Buy\"", host.Dump());
            Assert.DoesNotContain("Restart Button", host.Dump());

            // Backs out, pages left to the first map and restarts from its pin; the 300 frames let
            // the session start.
            Run("click Buttons/Back Button", "frames 5", "click Left Button", "frames 30", "click " + Pin, "frames 5",
                "click Buttons/Restart Button", "frames 300");
            Assert.Equal("s1-tower", Game.ctx.scenario.scenarioid);
            Assert.Equal("Harbor Tower", Game.ctx.scenario.bldgname);
            // s1-tower starts with 300,000, not the 2,000,000 of a new game.
            Assert.Contains("MoneyButton/Text \"300,000\"", host.Dump());
        }

        [Fact]
        public void PaidHotelScenarioStartsWithItsBuilding()
        {
            // With the pack bought before Start, the Hotel map shows no buy button.
            BuyHotels();
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Scenarios/Button", "frames 10",
                "click Current Map/Right Button", "frames 30");
            Assert.DoesNotContain("Title/Button", host.Dump());
            Run("click Pending Map/Pins/ScenarioPin/Button", "frames 5", "click Buttons/Restart Button", "frames 300");
            Assert.Equal("s2-hotel", Game.ctx.scenario.scenarioid);
            Assert.Equal("Grand Hotel", Game.ctx.scenario.bldgname);
            Assert.Contains("MoneyButton/Text \"500,000\"", host.Dump());
            // The hotel scenario starts with a built floor at (0, 1), stairs at (-9, 0) and no
            // medals won.
            Assert.True(Built(0, 1));
            Assert.Equal("path-stairs", UnitAt(-9, 0).config.template);
            Assert.False(Won("s2-bronze") || Won("s2-silver") || Won("s2-gold"));
            // Stairs at (1, 0), then a floor row on row 2 with its own stairs, are enough for
            // bronze.
            Pick("transport", "path-stairs");
            Run("tap " + At(1, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 10");
            BuildFloorRow(2);
            Assert.True(Won("s2-bronze"));
        }

        // a row of floor with stairs up to it from the row below, run fast until the builder has finished the floor;
        // what the screen showed when a medals popup opened meanwhile (closed then), or null
        string BuildFloorRow(int y)
        {
            Pick("floors", "floor");
            Run("drag " + At(-3, y) + " " + At(2, y), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 10");
            Pick("transport", "path-stairs");
            // Stairs go at column y % 2 on row y - 1, alternating columns: row 1 gets them at (1,
            // 0), row 2 at (0, 1), row 3 at (1, 2).
            Run("tap " + At(y % 2, y - 1), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 10", "click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            string medals = null;
            // Runs in steps of 100 frames, up to 100 steps, until all six cells from -3 to 2 on
            // row y are built.
            for (int i = 0; i < 100 && !Enumerable.Range(-3, 6).All(x => Built(x, y)); i++)
            {
                Run("frames 100");
                // A budget popup is closed whenever it shows; only the medals popup is recorded.
                if (Host.Find<UnityEngine.UI.Button>("BudgetPopup/Panel/Close Button") != null) Run("click BudgetPopup/Panel/Close Button");
                if (Host.Find<UnityEngine.UI.Button>("MedalsPopup/Panel/Close Button") == null) continue;
                // Only the first medals popup's dump is kept; later ones are closed without being
                // recorded.
                medals = medals ?? Host.Dump();
                Run("click MedalsPopup/Panel/Close Button", "frames 5");
            }
            // Speed 1 is set again on return, whether or not the row finished within the 100
            // steps.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton1", "frames 2");
            return medals;
        }

        /// <summary>
        /// Looks the medal up among the current scenario's definitions, then asks the scenario
        /// service whether it counts as achieved.
        /// </summary>
        static bool Won(string medal) { return Game.serv.scenarios.GetGlobalMedalAchieved(Game.ctx.medals.GetCurrentScenarioMedalDefinition(medal)); }

        [Fact]
        public void MedalsAreWonOneByOneThroughPlayAndKeptOnTheNextStart()
        {
            var host = Start();
            OpenInfo();
            Run("click Buttons/Restart Button", "frames 300");
            // No medals popup right after restart; bronze comes with row 1, silver with row 2 and
            // gold with row 3, one at a time.
            Assert.DoesNotContain("MedalsPopup", host.Dump());
            Assert.False(Won("s1-bronze"));
            Assert.Contains("MedalsPopup/Panel/Title \"Medals: Harbor Tower\"", BuildFloorRow(1));
            Assert.True(Won("s1-bronze") && !Won("s1-silver"));
            Assert.NotNull(BuildFloorRow(2));
            Assert.True(Won("s1-silver") && !Won("s1-gold"));
            BuildFloorRow(3);
            Assert.True(Won("s1-gold"));
            // Gold also logs an achievement and is written to gameplay.sion, so the next Start
            // shows three medals, children 0 to 2, in the info popup.
            Assert.Contains("[stats] achievement id=ach-gold-1", Log.ToString());
            Assert.Contains("\"s1-gold\": true", File.ReadAllText(Path.Combine(Data, "gameplay.sion")));

            host = Start();
            OpenInfo();
            for (int i = 0; i < 3; i++)
                Assert.NotNull(host.Find<Transform>("ScenarioInfoPopup/Panel/Medals/" + i));
        }

        [Fact]
        public void RestartAsksFirstWhenTheScenarioHasASave()
        {
            var host = Start();
            OpenInfo();
            // Plays, quits with a save and returns to the menu; reopening the info popup then
            // offers Continue.
            Run("click Buttons/Restart Button", "frames 300", "click HUDClock/Quit", "frames 5", "click Panel/Ok Button", "frames 120");
            OpenInfo();
            Assert.Contains("Load Button/Text \"Continue\"", host.Dump());
            // With a save present, Restart asks before starting, and no session context exists
            // until Ok.
            Run("click Buttons/Restart Button", "frames 5");
            Assert.Contains("Restart this scenario?", host.Dump());
            Assert.Null(Game.ctx);
            Run("click Panel/Ok Button", "frames 300");
            Assert.Equal("s1-tower", Game.ctx.scenario.scenarioid);
        }

        [Fact]
        public void MapsPopupClosesByEscapeBackAndCloseWithNoError()
        {
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5");
            // Each of the three ways to close (Escape, the map's close button and the popup's own
            // button) is tried on a freshly opened maps popup.
            foreach (var close in new[] { "key Escape", "click Current Map/Close Button", "click ScenarioMapsPopup/Panel/Button" })
            {
                Run("click Scenarios/Button", "frames 10", close, "frames 5");
                Assert.DoesNotContain("ScenarioMapsPopup", host.Dump());
            }
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
