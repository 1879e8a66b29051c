// Build ribbon units, pipes and the bulldozer: placing an office, laying and removing power lines, bulldozing.
using System;
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlaceTests : Booted
    {
        /// <summary>
        /// Whether row 0 at column x carries a power pipe; used as a predicate over column ranges
        /// below.
        /// </summary>
        static bool Power(int x) { return Game.ctx.sim.infra.DoesHavePipe(RangeType.UtilPower, new GridPos(x, 0)); }

        [Fact]
        public void OfficeIsRefusedWithoutFloorAndInTheBasementThenPlacedOnTheGroundFloorForItsCost()
        {
            StartSession();
            int before = Cash;
            Pick("offices", "office-small");
            // A tap on row 1, where there is no floor, is refused with a message and no charge.
            Run("tap " + At(-4, 1), "frames 5");
            Assert.Contains("Text Panel/Text \"Needs a floor here.", Host.Dump());
            // Dragging from (-4, 1) to (-1, -1) lists the placement requirements, including the
            // unchecked street-level floor line, and still charges nothing.
            Run("drag " + At(-4, 1) + " " + At(-1, -1), "frames 5");
            Assert.Contains("Text Panel/Text \"[ ] Floor: above ground, street level", Host.Dump());
            Assert.Equal(before, Cash);
            // Dragging back to (-4, 0) and confirming places the office for 20000.
            Run("drag " + At(-1, -1) + " " + At(-4, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            Assert.Equal(before - 20000, Cash);
            var office = UnitAt(-4, 0);
            Assert.Equal("office-small", office.config.template);
            // The office covers columns -5 to -3 on row 0; column -2 and the earlier dragged cell
            // stay empty.
            Assert.True(new[] { -5, -4, -3 }.All(x => Cell(x, 0).unitId == office.id) && !Cell(-2, 0).hasUnit && !Cell(-1, -1).hasUnit);
        }

        [Fact]
        public void PowerLineIsLaidAcrossTheDraggedCellsForItsCostAndRemoved()
        {
            StartSession();
            int before = Cash;
            // Columns -3 to 2 on row 0 are 6 cells at 100 each, so 600 leaves the cash; columns -4
            // and 3 stay bare.
            Drag("utilities", "pipe-power", -3, 2, 0);
            Assert.Equal(before - 6 * 100, Cash);
            Assert.True(Enumerable.Range(-3, 6).All(Power) && !Power(-4) && !Power(3));
            // Removing from -1 to 2 clears those four columns, keeps -3 and -2, and refunds
            // nothing.
            Drag("utilities", "pipe-power-remove", -1, 2, 0);
            Assert.True(Power(-3) && Power(-2) && !Enumerable.Range(-1, 4).Any(Power));
            Assert.Equal(before - 6 * 100, Cash);
        }

        [Fact]
        public void BulldozingTheOfficeRemovesItWithoutTrashOrRefund()
        {
            StartSession();
            Place("offices", "office-small", -4, 0);
            int before = Cash;
            Place("tools", "bulldoze", -4, 0);
            // Bulldozing neither costs nor refunds; the three cells lose the unit but keep their
            // floor, and the move-in stats record a deletion with no trash.
            Assert.Equal(before, Cash);
            Assert.True(new[] { -5, -4, -3 }.All(x => !Cell(x, 0).hasUnit && Cell(x, 0).hasFloor));
            Assert.Contains(Game.ctx.sim.moveins.stats.records, r => r.type == Session.Sim.MoveOutType.DeletedNoTrash);
        }
    }
}
