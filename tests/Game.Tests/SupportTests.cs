// Maintenance: the large maintenance office's workers repair a broken meter, renovate a grimy office (single
// from its info, bulk and automatic from the office's info) and haul an evicted tenant's trash away.
using System.Linq;
using Game.Session.Entities;
using Game.Session.Sim;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class SupportTests : SimBooted
    {
        /// <summary>
        /// Reads G.ctx on every use, so it always refers to the current session's support manager.
        /// </summary>
        static SupportTaskManager Support { get { return G.ctx.sim.support; } }

        [Fact]
        public void BrokenMeterIsRepairedGrimyOfficeRenovatedFromItsInfoAndEvictionTrashHauledAway()
        {
            StartSession();
            Place("tools", "support-maintenance-expanded", -3, 0);
            Drag("utilities", "pipe-power", 1, 6, 0); // powered, so that the law firm stays
            // A tenant moves into an office at x=2, and the unit at (6,-1) is the meter watched
            // below.
            MoveInOfficeAt(2);
            var law = UnitAt(2, 0);
            var meter = UnitAt(6, -1);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // At top speed the meter breaks within 48, a repair task for it is assigned within 2
            // and it is fixed within 4; each wait begins where the previous one ended.
            Assert.True(RunUntil(() => meter.components.placement.IsBroken, 48));
            Assert.True(RunUntil(() => Support.IsTargetTaskAssigned(SupportTaskType.TaskRepair, meter.id), 2));
            Assert.True(RunUntil(() => !meter.components.placement.IsBroken, 4));

            // First renovation, done singly from the office's own info panel.
            Assert.True(RunUntil(() => law.data.unit.isGrimeEnoughToRenovate, 24));
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton1", "tap " + At(2, 0), "frames 10");
            string dump = Host.Dump();
            Assert.Contains("WorkplaceInfo/Panel/Rent Button", dump);
            Assert.Contains("NameAndInfo/Repair Renovate/Renovate Button", dump);
            // The Rent button opens the rent slider, so both info actions are seen working before
            // renovating.
            Run("click WorkplaceInfo/Panel/Rent Button", "frames 5");
            Assert.Contains("WorkplaceInfo/Rent Slider Area/Rent Slider/Slider", Host.Dump());
            int cash = Cash;
            // Renovating asks for confirmation; after Ok, 1250 is charged at once and a renovate
            // task exists for the office.
            Run("click Repair Renovate/Renovate Button", "frames 5", "click OKCancelPopup/Panel/Ok Button", "frames 5");
            Assert.Equal(cash - 1250, Cash);
            Assert.True(Support.DoesTaskExist(SupportTaskType.TaskRenovate, law.id));
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            Assert.True(RunUntil(() => law.data.unit.grime == 0, 4));

            Assert.True(RunUntil(() => law.data.unit.isGrimeEnoughToRenovate, 36));
            // Second renovation, done in bulk: after the office's info is closed, the maintenance
            // office at -3 is opened.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton1", "click InfoUnit/Close Button", "tap " + At(-3, 0), "frames 10");
            cash = Cash;
            // Offices renovates the grimy offices, here only the law firm, for 1250; Automate is
            // then switched on so that later grime is handled without a click.
            Run("click Repair/Offices/Button", "frames 5", "toggle Repair/Automate", "click InfoUnit/Close Button", "frames 10");
            Assert.Equal(cash - 1250, Cash);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            Assert.True(RunUntil(() => law.data.unit.grime == 0, 4));
            // The office gets grimy again and, with no further clicks, is cleaned within 48 by the
            // automation.
            Assert.True(RunUntil(() => law.data.unit.isGrimeEnoughToRenovate, 36));
            Assert.True(RunUntil(() => law.data.unit.grime == 0, 48));

            // Evicting leaves move-out trash in the office's place.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton1", "tap " + At(2, 0), "frames 10", "click Epilogue/Panel/Evict Button", "click InfoUnit/Close Button", "frames 10");
            var trash = UnitAt(2, 0);
            Assert.Equal("trash-moveout", trash.config.template);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // The trash is gone once the cells at x=1 and x=3, on either side of the office
            // centre, hold no unit.
            Assert.True(RunUntil(() => !Cell(1, 0).hasUnit && !Cell(3, 0).hasUnit, 6));
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
