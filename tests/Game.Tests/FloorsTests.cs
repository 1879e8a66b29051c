// Floors beyond the plain one: the extended floor past the floor below, the skybridge once the tower
// is ten floors tall, and the three floors tall lobby at street level; bad spots refused with hints.
using System.Linq;
using Game.Services;
using Game.Session.Board;
using Xunit;

namespace Game.Tests
{
    public class FloorsTests : Booted
    {

        [Fact]
        public void ExtendedFloorSkybridgeAndGrandLobbyAreBuiltWhereTheyMayBe()
        {
            StartSession();
            Pick("floors", "floor");
            Assert.Contains("floor-skybridge/Text \"<color=#808080FF>", Host.Dump());
            for (int y = 1; y <= 10; y++)
                for (int x = -3; x <= 3; x++) Game.ctx.board.grid.AddFloor(new GridPos(x, y), true);
            Run("frames 60");   // the starter contract for ten floors pays out

            int before = Cash;
            Assert.False(Drag("floors", "floor-extended", 7, 8, 10));
            Assert.Contains(Loc.Get("ui.mohint.floor.extended"), Host.Dump());
            Assert.True(Drag("floors", "floor-extended", 4, 6, 10));
            Assert.True(Cell(4, 10).hasFloor && Cell(5, 10).hasFloor && !Cell(6, 10).hasFloor);
            Assert.Equal(before - 2 * 1500, Cash);

            before = Cash;
            Assert.False(Drag("floors", "floor-skybridge", -12, -10, 0));
            Assert.Contains(Loc.Get("ui.mohint.skybridgefloor"), Host.Dump());
            Assert.True(Drag("floors", "floor-skybridge", -6, -4, 9));
            Assert.True(Enumerable.Range(-6, 3).All(x => Cell(x, 9).hasFloor && Cell(x, 9).floorType == FloorType.Skybridge));
            Assert.Equal(before - 3 * 2000, Cash);

            before = Cash;
            Assert.False(Drag("floors", "lobby-granite", 5, 6, 0));
            Assert.Contains(Loc.Get("ui.mohint.lobby.failure"), Host.Dump());
            Assert.True(Drag("floors", "lobby-granite", -2, 0, 0));
            Assert.True(Enumerable.Range(-2, 3).All(x => Cell(x, 0).floorType == FloorType.TallLobbyBottom
                && Cell(x, 1).floorType == FloorType.TallLobbyMiddle && Cell(x, 2).floorType == FloorType.TallLobbyTop));
            Assert.Equal(before - 3 * 3000, Cash);
            Run("frames 60");
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
