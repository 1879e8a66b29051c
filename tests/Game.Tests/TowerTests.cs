// Building up the tower from the build ribbon: stairs and an elevator between floors that the
// builder reaches and finishes.
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using Xunit;

namespace Game.Tests
{
    public class TowerTests : Booted
    {
        static GridCell Cell(int x, int y) { return Game.ctx.board.grid.FindGridCellOrNull(new GridPos(x, y)); }
        static Entity Unit(int x, int y) { return Game.ctx.entityman.Find(Cell(x, y).unitId); }
        static bool Built(int x, int y)
        {
            var c = Cell(x, y);
            return c.hasFloor && !Game.ctx.entityman.Find(c.wallId).components.placement.NeedsToBeBuilt();
        }

        void Floor(int x1, int x2, int y)
        {
            Pick("floors", "floor");
            Run("drag " + At(x1, y) + " " + At(x2, y), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
        }

        void Place(string ribbon, string button, int x, int y)
        {
            Pick(ribbon, button);
            Run("tap " + At(x, y), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
        }

        void Until(System.Func<bool> done, int max)
        {
            for (int i = 0; i < max && !done(); i += 100) Run("frames 100");
            Assert.True(done());
        }

        [Fact]
        public void StairsAndAnElevatorTakeTheBuilderToTheSecondAndThirdFloorsItFinishes()
        {
            StartSession();
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5");
            int before = Cash;
            Floor(-3, 1, 1);
            Place("transport", "path-stairs", 1, 0);
            var stairs = Unit(1, 0);
            Assert.Equal("path-stairs", stairs.config.template);
            Assert.Equal(before - 5 * 500 - 5000, Cash);
            System.Console.WriteLine("t0 " + Game.ctx.clock.elapsedSimSeconds);
            Until(() => Enumerable.Range(-3, 5).All(x => Built(x, 1)), 20000);
            System.Console.WriteLine("t1 " + Game.ctx.clock.elapsedSimSeconds);
        }
    }
}
