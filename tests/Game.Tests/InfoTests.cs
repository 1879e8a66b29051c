// Tickers, one-time hints and the unit info dialog in a session.
using System.IO;
using System.Linq;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class InfoTests : Booted
    {
        const string Ticker = "TickerPanel/TickerEntryText";
        const string Hint = "OneTimeHintPanel/Panel/";

        // no spending path in the Player yet: the cash drops below zero as a day's costs would
        static void GoBroke() { G.ctx.sim.player.DoAdd(new Money(-3000000), Reason.OtherOpx); }

        [Fact]
        public void HintTickerOpensTheHintAndDontShowAgainIsKeptAcrossRestarts()
        {
            var host = StartSession();
            GoBroke();
            Run("frames 5", "click " + Ticker + "/VPanel/Button", "frames 20");
            Assert.Null(host.Find<Button>(Ticker));
            Assert.Contains("You are out of money", host.Dump());
            Run("toggle " + Hint + "Toggle", "click " + Hint + "Buttons/Close", "frames 5");
            Assert.Null(host.Find<Button>(Hint + "Buttons/Close"));
            Assert.Contains("ui.outofmoney.hint", File.ReadAllText(Path.Combine(Data, "gameplay.sion")));

            host = StartSession();
            GoBroke();
            Run("frames 5");
            Assert.Null(host.Find<Button>(Ticker));
        }

        [Fact]
        public void TapOnATenantUnitOpensItsInfoAndRenamesIt()
        {
            var host = StartSession();
            var office = G.ctx.entityman.GetAllEntities().First(e => e.config.template == "support-construction");
            // only a tenant's unit has a name of its own: the one a move-in gives
            office.components.unit.PopulateFromRecipe(new UnitInstanceData { template = office.config.template, name = "Acme" });
            Vector3 at = Camera.main.WorldToScreenPoint(office.go.transform.position);
            Run($"tap {at.x} {at.y}", "frames 10");
            const string field = "InfoUnit/Scroll View/Contents/NameAndInfo/Custom Name/Input Field";
            Assert.Equal("Acme", host.Find<InputField>(field).text);
            Assert.Contains("Operating cost", host.Dump());
            Run($"type {field} Tower Co", "click InfoUnit/Close Button", "frames 10");
            Assert.Equal("Tower Co", office.data.unit.instance.name);
            Assert.Null(host.Find<Button>("InfoUnit/Close Button"));
        }
    }
}
