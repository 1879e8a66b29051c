// Tenants move into an empty office through the ad and tenants dialogs, pay rent and are evicted;
// the power they need is claimed only over a pipe from the meter.
using System;
using Game.Session.Board;
using Game.Session.Sim;
using UnityEngine;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class TenantsTests : SimBooted
    {
        // empty offices centred on each x; then each one's ad is started, its one candidate shown and maybe moved in
        void Advertise(bool moveIn, params int[] xs)
        {
            // Every office is placed first, then each is tapped in turn; the ad entry is clicked
            // twice, first to start the ad and then to open its candidate.
            foreach (int x in xs) Place("offices", "office-empty", x, 0);
            // With moveIn false, a single frame runs where the Select click would be, so the
            // tenants dialog is left open for the caller.
            foreach (int x in xs) Run("tap " + At(x, 0), "frames 10", "click Contents/MoveInsAdEntry", "frames 5", "click Contents/MoveInsAdEntry", "frames 10", moveIn ? "click " + Select : "frames 1", "frames 30");
        }

        /// <summary>
        /// Clicked without an index, because each ad here shows one candidate.
        /// </summary>
        const string Select = "MoveInsTenantEntry/Explanation/Contents/Select";

        [Fact]
        public void TenantChosenInTheDialogMovesInPaysRentLosesSatisfactionWithoutPowerAndIsEvictedForTheFee()
        {
            StartSession();
            Advertise(false, -4);
            string dump = Host.Dump();
            // The dialog is still open after Advertise(false, ...), so its title and the $800
            // daily rent can be read before choosing.
            Assert.Contains("MoveInsTenantsDialog/Title \"A candidate for the Empty office: Office tenants", dump);
            Assert.Contains("MoveInsTenantEntry/Cost \"Pays $800/day", dump);
            int cash = Cash;
            Run("click " + Select, "frames 30");
            var law = UnitAt(-4, 0);
            Assert.Equal("Law firm", law.data.unit.instance.name);
            // Moving in costs 5000 up front, and the dialog then closes.
            Assert.Equal(cash - 5000, Cash);
            Assert.DoesNotContain("MoveInsTenantsDialog", Host.Dump());

            // The day runs at top speed until the budget popup appears; after it is closed and 600
            // more frames pass, rent income for the new day is 800, the rate shown.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5820", "click BudgetPopup/Panel/Close Button", "frames 600");
            Assert.Equal(800, (int)G.ctx.sim.player.history.today.SumByReason(Reason.RentIncome));
            // With no power pipe, the tenant's satisfaction goal is 0 and its info shows No power
            // line.
            Assert.Equal(0f, law.data.unit.satvalue.goal);
            Run("tap " + At(-4, 0), "frames 10");
            Assert.Contains("No power line", Host.Dump());

            cash = Cash;
            // Evicting closes the info panel, charges 2000, leaves move-out trash and records an
            // Evicted move-out under the tenant's name.
            Run("click Epilogue/Panel/Evict Button", "frames 60");
            Assert.DoesNotContain("InfoUnit", Host.Dump());
            Assert.Equal(cash - 2000, Cash);
            Assert.Equal("trash-moveout", UnitAt(-4, 0).config.template);
            Assert.Contains(G.ctx.sim.moveins.stats.records, r => r.type == MoveOutType.Evicted && r.name == "Law firm");
        }

        [Fact]
        public void TwoTenantsRentsShowAsDailyRentsAndFollowTheOfficeRentSetting()
        {
            StartSession();
            Drag("utilities", "pipe-power", -5, 6, 0); // powered, so that neither leaves
            Advertise(true, -4, 2);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5820", "click BudgetPopup/Panel/Close Button", "frames 600");
            Run("click Canvas/HUDClock/Financials/MoneyButton", "frames 5");
            // Two tenants at $800 each show as $1,600 of rent.
            Assert.Contains("Rents: $1,600", Host.Dump());
            // Rent slider 0 is set to 0.75 and confirmed. After the next day's popup, rent income
            // is 2400, which is 1200 for each of the two tenants, one and a half times the earlier
            // 800.
            Run("click CashflowTodayPopup/Panel/More Button", "slider RentPopup/Panel/Sliders/0/Slider 0.75",
                "click RentPopup/Panel/Close Button", "click OKCancelPopup/Panel/Ok Button", "click CashflowTodayPopup/Panel/Close Button");
            Run("frames 8100", "click BudgetPopup/Panel/Close Button", "frames 600");
            Assert.Equal(2400, (int)G.ctx.sim.player.history.today.SumByReason(Reason.RentIncome));
        }

        [Fact]
        public void OnlyTheTenantOnAPowerLineFromTheMeterClaimsItsPower()
        {
            StartSession();
            // Drag arguments are start x, end x and row, so the pipe runs from x=1 to 6 on row 0,
            // reaching the office at 2 but not the one at -4.
            Drag("utilities", "pipe-power", 1, 6, 0);
            Advertise(true, -4, 2);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5820", "click BudgetPopup/Panel/Close Button", "frames 600");
            // The office off the pipe claims 0 power and the one on it claims 5.
            Assert.Equal(0f, UnitAt(-4, 0).components.unit.GetUtilityClaimed(RangeType.UtilPower));
            Assert.Equal(5f, UnitAt(2, 0).components.unit.GetUtilityClaimed(RangeType.UtilPower));
            Run("tap " + At(2, 0), "frames 10");
            Assert.DoesNotContain("No power line", Host.Dump());
            Run("tap " + At(-4, 0), "frames 10");
            Assert.Contains("No power line", Host.Dump());
        }

        [Fact]
        public void WithoutPowerATenantIsWarnedAndLeavesUnhappyWhileThePoweredOneBesideItStays()
        {
            StartSession();
            Drag("utilities", "pipe-power", 1, 6, 0);
            Advertise(true, -4, 2);
            var powered = UnitAt(2, 0);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Runs until at least hour 2 of day 1, then checks moods at normal speed.
            Assert.True(RunUntil(() => G.ctx.clock.currentDayNumber == 1 && G.ctx.clock.currentHourOfDay >= 2, 48));
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton1", "tap " + At(-4, 0), "frames 10");
            Assert.Contains("Satisfaction: mad", Host.Dump());
            Assert.Contains("Unhappy: may move out soon!", Host.Dump());
            Run("click InfoUnit/Close Button", "tap " + At(2, 0), "frames 10");
            // The powered neighbour shows no warning.
            Assert.DoesNotContain("Unhappy: may move out soon!", Host.Dump());

            Run("click InfoUnit/Close Button", "click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Within 96 the unpowered office becomes move-out trash, recorded as LeftUnhappy; the
            // unit at 2 is still the same entity and is not at risk of leaving.
            Assert.True(RunUntil(() => UnitAt(-4, 0).config.template == "trash-moveout", 96));
            Assert.Contains(G.ctx.sim.moveins.stats.records, r => r.type == MoveOutType.LeftUnhappy && r.name == "Law firm");
            Assert.Same(powered, UnitAt(2, 0));
            Assert.False(powered.components.unit.IsInDangerOfMovingOut());
        }
    }
}
