// Scenarios from the main menu's maps popup, and their medals kept across games.
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScenarioTests : Booted
    {
        const string Pin = "Current Map/Pins/ScenarioPin/Button";

        void OpenInfo()
        {
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Scenarios/Button", "frames 10", "click " + Pin, "frames 5");
        }

        [Fact]
        public void ScenarioStartsFromItsPinWithItsSettingsAndAPackScenarioOffersItsPack()
        {
            var host = Start();
            Run("click Main Ribbon/Buttons/Start", "frames 5", "click Scenarios/Button", "frames 10",
                "click Current Map/Right Button", "frames 30", "click Pending Map/Pins/ScenarioPin/Button", "frames 5");
            Assert.Contains("Title \"Grand Hotel\"", host.Dump());
            Assert.Contains("Buy Button/Text \"Buy\"", host.Dump());
            Assert.DoesNotContain("Restart Button", host.Dump());

            Run("click Buttons/Back Button", "frames 5", "click Left Button", "frames 30", "click " + Pin, "frames 5",
                "click Buttons/Restart Button", "frames 300");
            Assert.Equal("s1-tower", Game.ctx.scenario.scenarioid);
            Assert.Equal("Harbor Tower", Game.ctx.scenario.bldgname);
            Assert.Contains("MoneyButton/Text \"300,000\"", host.Dump());
        }

        [Fact]
        public void MedalWonShowsTheMedalsPopupAndIsKeptOnTheNextStart()
        {
            var host = Start();
            OpenInfo();
            Run("click Buttons/Restart Button", "frames 300");
            Assert.Contains("MedalsPopup/Panel/Title \"Medals: Harbor Tower\"", host.Dump());
            Assert.Contains("\"s1-bronze\": true", File.ReadAllText(Path.Combine(Data, "gameplay.sion")));

            host = Start();
            OpenInfo();
            Assert.NotNull(host.Find<Transform>("ScenarioInfoPopup/Panel/Medals/0"));
        }

        [Fact]
        public void RestartAsksFirstWhenTheScenarioHasASave()
        {
            var host = Start();
            OpenInfo();
            Run("click Buttons/Restart Button", "frames 300", "click MedalsPopup/Panel/Close Button", "frames 5",
                "click HUDClock/Quit", "frames 5", "click Panel/Ok Button", "frames 120");
            OpenInfo();
            Assert.Contains("Load Button/Text \"Continue\"", host.Dump());
            Run("click Buttons/Restart Button", "frames 5");
            Assert.Contains("Restart this scenario?", host.Dump());
            Assert.Null(Game.ctx);
            Run("click Panel/Ok Button", "frames 300");
            Assert.Equal("s1-tower", Game.ctx.scenario.scenarioid);
        }
    }
}
