/*
 * Checks the player's cash and ledger through the HUD's financial dialogs: a loan taken and paid
 * off, a rent change cancelled, and the daily costs of placed units at midnight. Each test starts
 * a fresh session and reads Player straight from the game context to compare it with the dumped UI
 * text.
 */
using Game.Session.Sim;
using Xunit;

namespace Game.Tests
{
    public class EconomyTests : Booted
    {
        static global::Game.Session.Sim.Player Player { get { return Game.ctx.sim.player; } }

        [Fact]
        public void LoanTakenAndRepaidThenTheDaysCostsReachTheLedgerAndBudgetPopups()
        {
            StartSession();
            var cash = (int)Player.cash;
            Run("click Canvas/HUDClock/Financials/LoanButton", "frames 5", "click LoanCard/Accept Button #3", "frames 5"); // the large loan
            Assert.Equal(cash + 500000, (int)Player.cash);
            // Pressing the same accept button on the held loan pays it off after confirmation.
            // Cash ends 50,000 below the start, so repaying the 500,000 cost 550,000. This matches
            // the Revenues $500,000 and Expenses $-550,000 read at midnight.
            Run("click LoanCard/Accept Button #3", "frames 5", "click OKCancelPopup/Panel/Ok Button", "frames 5");
            Assert.Equal(cash - 50000, (int)Player.cash);

            Run("click LoansPopup/Panel/Close Button", "click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5820");
            var dump = Host.Dump();
            Assert.Contains("Revenues: $500,000", dump);
            Assert.Contains("Expenses: $-550,000", dump);
            // Sums the day's operating and utility entries. Both are charges, so the total is
            // negative, and the cashflow popup prints it with its sign, as in Costs: $-700.
            int costs = (int)(Player.history.today.SumByReason(Reason.OtherOpx) + Player.history.today.SumByReason(Reason.Utilities));
            Assert.True(costs < 0);
            Run("click BudgetPopup/Panel/Close Button", "click Canvas/HUDClock/Financials/MoneyButton", "frames 5");
            Assert.Contains("Costs: $" + costs, Host.Dump());
        }

        [Fact]
        public void RentChangeAsksFirstAndCancelKeepsTheOldRent()
        {
            StartSession();
            // Keeps the multipliers object so the Offices value can be read after the cancel.
            var rents = Game.ctx.sim.economy.GetRentMultipliersUnsafe();
            Run("click Canvas/HUDClock/Financials/MoneyButton", "click CashflowTodayPopup/Panel/More Button",
                "slider RentPopup/Panel/Sliders/0/Slider 0.75", "click RentPopup/Panel/Close Button");
            Assert.Contains("OKCancelPopup/Panel/Body \"Apply the new rents?", Host.Dump());
            // Cancel must leave the Offices rent at 1 and close the rent popup as well.
            Run("click OKCancelPopup/Panel/Cancel Button");
            Assert.Equal(1f, rents.Get(RentMultipliers.Type.Offices));
            Assert.DoesNotContain("RentPopup", Host.Dump());
        }

        [Fact]
        public void MaintenanceOfficeAndMeterAreChargedAsDailyCostsAndSecurityShowsItsCost()
        {
            StartSession();
            Pick("tools", "services-office");
            Assert.DoesNotContain("[ ] Operating cost", Host.Dump());
            Run("click MoveInsServicesDialog/Panel/Close Button", "frames 5");
            Pick("tools", "support-maintenance-expanded");
            // Taps the spot, confirms the placement, then Escape leaves placement mode so later
            // taps do not place again.
            Run("tap " + At(-3, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5", "key Escape", "frames 5");
            var office = UnitAt(-3, 0);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5820");
            Assert.Contains(Player.history.today.entries, e => e.reason == Reason.OtherOpx && e.targetid == office.id && e.amount == -500);
            // the construction office's $100, the large maintenance office's $500 and the meter's $100
            Run("click BudgetPopup/Panel/Close Button", "click Canvas/HUDClock/Financials/MoneyButton", "frames 5");
            Assert.Contains("Costs: $-700", Host.Dump());
        }
    }
}
