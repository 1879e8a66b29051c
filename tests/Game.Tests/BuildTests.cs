// Build ribbon and floors: the ribbon's floor button, a drag over the lot, the placement confirm.
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class BuildTests : Booted
    {
        [Fact]
        public void RibbonFloorDragConfirmPaysAndQueuesTheFloorsConstruction()
        {
            StartSession();
            int before = Cash;
            // Columns -3 to 2 on row 1 are six cells, which is why the cost and the range checks
            // below count 6.
            DragOver("floors", "floor", -3, 2, 1);
            Assert.Contains("HUDInfoPlacement/PanelTop/Title \"Add floor\"", Host.Dump());
            Confirm();
            // The six floor cells at 500 each, 3000 in all, are paid at confirmation, before any
            // of them is built.
            Assert.Equal(before - 6 * 500, Cash);
            // Cells -4 and 3, one past each end of the drag, stay empty, so the floor covers
            // exactly the dragged columns.
            Assert.True(Enumerable.Range(-3, 6).All(x => Cell(x, 1).hasFloor) && !Cell(-4, 1).hasFloor && !Cell(3, 1).hasFloor);
            var walls = Enumerable.Range(-3, 6).Select(x => Game.ctx.entityman.Find(Cell(x, 1).wallId)).ToList();
            // A paid floor is not built at once: each of its walls still needs building and has a
            // waiting wall-building support task.
            Assert.All(walls, w => Assert.True(w.components.placement.NeedsToBeBuilt()));
            Assert.All(walls, w => Assert.True(Game.ctx.sim.support.IsTargetTaskWaiting(Session.Sim.SupportTaskType.TaskBuildWall, w.id)));
        }

        [Fact]
        public void VendingAndServicesButtonsOpenTheirPopupsWithoutThePlacementPanel()
        {
            StartSession();
            Pick("tools", "vending");
            var dump = Host.Dump();
            Assert.Contains("VendingPopupCard/Explanation/Contents/Select", dump);
            Assert.DoesNotContain("HUDInfoPlacement", dump);
            // Escape closes the vending popup before the services button is picked.
            Run("key Escape", "frames 10");
            Pick("tools", "services-office");
            dump = Host.Dump();
            Assert.Contains("MoveInsServicesDialogEntry/Explanation/Contents/Select", dump);
            Assert.DoesNotContain("HUDInfoPlacement", dump);
        }

        [Fact]
        public void CancellingThePlacementCostsNothingAndLeavesNoFloor()
        {
            StartSession();
            int before = Cash;
            DragOver("floors", "floor", -3, 2, 1);
            // Cancel is clicked where Confirm would click the confirmation's Ok button.
            Run("click HUDInfoPlacement/PanelBottom/Button Panel/Cancel Button", "frames 5");
            Assert.Equal(before, Cash);
            Assert.DoesNotContain(Enumerable.Range(-3, 6), x => Cell(x, 1).hasFloor);
            // No support task is queued at all, not just none for these cells.
            Assert.Empty(Game.ctx.sim.support.data.tasks);
            Assert.DoesNotContain("HUDPlacementConfirmation/Ok Button", Host.Dump());
        }
    }
}
