// Utilities from the build ribbon: for each utility that has pipes, its closet and meter are placed
// and its pipe laid; a closet where no floor is is refused with its hint.
using System.Linq;
using Game.Services;
using Game.Session.Board;
using Xunit;

namespace Game.Tests
{
    public class UtilitiesTests : Booted
    {
        [Fact]
        public void EachUtilityHasAClosetAMeterAndAPipeToLay()
        {
            StartSession();
            Pick("utilities", "closet-plumbing");
            // A plumbing closet tapped at y=2, where there is no floor, is refused with the
            // floor-needed hint.
            Run("tap " + At(-4, 2), "frames 5");
            Assert.Contains(Loc.Get("ui.mohint.floorneeded"), Host.Dump());

            // Each tuple holds the RangeType name, the pipe's suffix, the closet template and the
            // meter template.
            var utils = new[] { ("UtilPower", "power", "closet-electrical", "closet-powermeter-l1"), ("UtilWater", "water", "closet-plumbing", "closet-watermeter"),
                ("UtilGas", "gas", "closet-gas", "closet-gasmeter"), ("UtilPhone", "phone", "closet-phone", "closet-phonemeter"),
                ("UtilCable", "cable", "closet-cable", "closet-cablemeter"), ("UtilHVAC", "hvac", "closet-hvac", "closet-hvacmeter") };
            // Closets and meters are placed side by side along row 0 from x=-8, one column each,
            // 12 in all; the post-increment reads the current x before moving on.
            int x = -8;
            foreach (var (type, name, closet, meter) in utils)
            {
                foreach (var t in new[] { closet, meter })
                {
                    Pick("utilities", t);
                    int cash = Cash;
                    Run("tap " + At(x, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
                    var e = Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new GridPos(x++, 0)).unitId);
                    Assert.Equal(t, e.config.template);
                    // The cash after placing must equal the cash before plus GetBuildCost, and it
                    // must have fallen, so the build cost is negative here.
                    Assert.Equal(cash + (int)e.components.unit.GetBuildCost(), Cash);
                    Assert.True(Cash < cash);
                    // Both the closet and the meter must provide their utility.
                    Assert.True(e.config.closet.Provides(System.Enum.Parse<RangeType>(type)));
                }
                Pick("utilities", "pipe-" + name);
                // Each pipe is laid from -3 to 2 on row -1 and all six cells are checked; name
                // labels any utility that fails.
                Run("drag " + At(-3, -1) + " " + At(2, -1), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
                Assert.True(Enumerable.Range(-3, 6).All(px => Game.ctx.sim.infra.DoesHavePipe(System.Enum.Parse<RangeType>(type), new GridPos(px, -1))), name);
            }
        }
    }
}
