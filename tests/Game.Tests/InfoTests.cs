// Tickers, one-time hints, the unit info dialog and a person's info dialog in a session.
using System;
using System.IO;
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.UI.Session;
using UnityEngine.UI;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class InfoTests : SimBooted
    {
        /// <summary>
        /// Paths of the ticker line and the one-time hint panel. The hint path ends in a slash so
        /// control names can be appended to it.
        /// </summary>
        const string Ticker = "TickerPanel/TickerEntryText";
        const string Hint = "OneTimeHintPanel/Panel/";

        // the cash below zero at once, where the Player would need many days of costs or builds to take it
        static void GoBroke() { G.ctx.sim.player.DoAdd(new Money(-3000000), Reason.OtherOpx); }

        [Fact]
        public void HintTickerOpensTheHintAndDontShowAgainIsKeptAcrossRestarts()
        {
            var host = StartSession();
            GoBroke();
            // Going broke raises the out-of-money hint as a ticker. Clicking the ticker opens the
            // hint and removes the ticker.
            Run("frames 5", "click " + Ticker + "/VPanel/Button", "frames 20");
            Assert.Null(host.Find<Button>(Ticker));
            Assert.Contains("You are out of money", host.Dump());
            // Don't show again is ticked before closing, which writes the hint key into
            // gameplay.sion in the data folder.
            Run("toggle " + Hint + "Toggle", "click " + Hint + "Buttons/Close", "frames 5");
            Assert.Null(host.Find<Button>(Hint + "Buttons/Close"));
            Assert.Contains("ui.outofmoney.hint", File.ReadAllText(Path.Combine(Data, "gameplay.sion")));

            // A fresh session starts with that file present, so going broke again shows no ticker.
            host = StartSession();
            GoBroke();
            Run("frames 5");
            Assert.Null(host.Find<Button>(Ticker));
        }

        [Fact]
        public void AHintWhoseTickerRanOutUnclickedLetsTheNextHintShow()
        {
            var host = StartSession();
            GoBroke();
            Run("frames 5");
            Assert.NotNull(host.Find<Button>(Ticker + "/VPanel/Button"));
            Run("frames 3700");     // the ticker's minute
            Assert.Null(host.Find<Button>(Ticker + "/VPanel/Button"));
            // A ticker that expired unclicked must not block later hints: the rain hint is shown
            // directly, and its ticker opens it.
            OneTimeHintUtil.ShowHint("hints.rain");
            Run("frames 5", "click " + Ticker + "/VPanel/Button", "frames 20");
            Assert.Contains("It's raining", host.Dump());
        }

        [Fact]
        public void TapOnATenantUnitOpensItsInfoAndRenamesIt()
        {
            var host = StartSession();
            Pick("offices", "office-empty"); // an office, its ad and its tenant's move-in, as TenantsTests takes them
            Run("tap " + At(-4, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5", "key Escape", "frames 5",
                "tap " + At(-4, 0), "frames 10", "click Contents/MoveInsAdEntry", "frames 5", "click Contents/MoveInsAdEntry", "frames 10",
                "click MoveInsTenantEntry/Explanation/Contents/Select", "frames 30");
            // Finds the unit now at -4 through its grid cell, so the rename can be checked on the
            // entity afterwards.
            var office = G.ctx.entityman.Find(G.ctx.board.grid.FindGridCellOrNull(new GridPos(-4, 0)).unitId);
            Run("tap " + At(-4, 0), "frames 10");
            const string field = "InfoUnit/Scroll View/Contents/NameAndInfo/Custom Name/Input Field";
            Assert.Equal("Law firm", host.Find<InputField>(field).text);
            Assert.Contains("Satisfaction: neutral", host.Dump());
            // Typing in the field and then closing the dialog stores the name on the unit
            // instance.
            Run($"type {field} Tower Co", "click InfoUnit/Close Button", "frames 10");
            Assert.Equal("Tower Co", office.data.unit.instance.name);
            Assert.Null(host.Find<Button>("InfoUnit/Close Button"));
        }

        [Fact]
        public void TapOnAShopperShowsItsThoughtInThePeepInfo()
        {
            StartSession();
            Pick("utilities", "pipe-power");
            Run("drag " + At(-2, 0) + " " + At(6, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            Place("shops", "retail-level-one-a", -1, 0);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            Entity shopper = null;
            // Waits for the first person with a thought in its log; the assignment keeps that
            // person in shopper.
            Assert.True(RunUntil(() => (shopper = G.ctx.entityman.GetCachedPeepEntitiesUnsafe().FirstOrDefault(p => p.data.peep.log.Count > 0)) != null, 24));
            Assert.Equal(PeepThought.VisitRetailOK, shopper.data.peep.log.Last().thought);
            // paused, the player taps the person where it is drawn
            var at = UnityEngine.Camera.main.WorldToScreenPoint(shopper.components.sprite.transform.position);
            // Speed button 1 stops the sim so the person stays at the converted point. The
            // invariant format writes the coordinates with a dot decimal point in any culture.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton1", FormattableString.Invariant($"tap {at.x} {at.y}"), "frames 10");
            Assert.Contains("InfoPeeps/Thought \"\"Good shopping!\"\"", Host.Dump());
        }
    }
}
