// Build ribbon and floors: the ribbon's floor button, a drag over the lot, the placement confirm.
using System;
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuildTests : Booted
    {
        static GridCell Cell(int x) { return Game.ctx.board.grid.FindGridCellOrNull(new GridPos(x, 1)); }

        // opens the floors ribbon and drags over floor 1 from column x1 to x2
        void DragFloor(int x1, int x2)
        {
            Run("click Back Button/Button", "frames 30", "click Contents/floors", "frames 30", "click Contents/floor", "frames 10");
            var grid = Game.ctx.board.grid;
            Vector3 a = Camera.main.WorldToScreenPoint(grid.GridPosFToWorldPos(new GridPosF(x1 + 0.5f, 1.5f)));
            Vector3 b = Camera.main.WorldToScreenPoint(grid.GridPosFToWorldPos(new GridPosF(x2 + 0.5f, 1.5f)));
            Run(FormattableString.Invariant($"drag {a.x} {a.y} {b.x} {b.y}"), "frames 5");
        }

        [Fact]
        public void RibbonFloorDragConfirmPaysAndQueuesTheFloorsConstruction()
        {
            StartSession();
            int before = Cash;
            DragFloor(-3, 2);
            Assert.Contains("HUDInfoPlacement/PanelTop/Title \"Add floor\"", Host.Dump());
            Run("click HUDPlacementConfirmation/Ok Button", "frames 5");
            Assert.Equal(before - 6 * 500, Cash);
            Assert.True(Enumerable.Range(-3, 6).All(x => Cell(x).hasFloor) && !Cell(-4).hasFloor && !Cell(3).hasFloor);
            var walls = Enumerable.Range(-3, 6).Select(x => Game.ctx.entityman.Find(Cell(x).wallId)).ToList();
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
            DragFloor(-3, 2);
            Run("click HUDInfoPlacement/PanelBottom/Button Panel/Cancel Button", "frames 5");
            Assert.Equal(before, Cash);
            Assert.DoesNotContain(Enumerable.Range(-3, 6), x => Cell(x).hasFloor);
            Assert.Empty(Game.ctx.sim.support.data.tasks);
            Assert.DoesNotContain("HUDPlacementConfirmation/Ok Button", Host.Dump());
        }
    }
}
