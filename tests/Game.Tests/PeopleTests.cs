// People and support: the construction office's worker comes from the bus stop, walks down the stairs to
// its office, and builds what the player placed; a floor that no path reaches doesn't hold it up.
using System.Linq;
using Game.Session.Entities;
using Game.Session.Sim;
using Xunit;

namespace Game.Tests
{
    public class PeopleTests : Booted
    {
        static Entity Builder { get { return Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().FirstOrDefault(e => e.config.template == "peep-builder"); } }
        static Entity Office { get { return UnitAt(-4, -1); } }

        [Fact]
        public void TheBuilderWalksFromTheBusStopDownTheStairsToItsOffice()
        {
            StartSession();
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 20");
            var builder = Builder;
            var start = builder.data.placement.gridpos;
            Assert.Equal(0, start.y);
            Assert.Equal("support-construction", Office.config.template);
            Run("frames 100");
            Assert.True(builder.data.placement.gridpos.x > start.x);
            Run("frames 300");
            Assert.Equal(Office.id, Game.ctx.board.grid.FindGridCellOrNull(builder.data.placement.gridpos).unitId);
        }

        // a small office tapped onto the ground floor's cells -5..-3 from the offices ribbon
        Entity PlaceSmallOffice()
        {
            Pick("offices", "office-small");
            Run("tap " + At(-4, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            return UnitAt(-4, 0);
        }

        [Fact]
        public void AnOfficeOnTheGroundFloorIsBuiltByTheBuilder()
        {
            StartSession();
            var office = PlaceSmallOffice();
            Assert.True(office.components.placement.NeedsToBeBuilt());
            Assert.True(Game.ctx.sim.support.IsTargetTaskWaiting(SupportTaskType.TaskBuild, office.id));
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 600");
            Assert.Equal(office.id, Game.ctx.sim.support.GetAssignedTaskUnsafe(Builder.id).targetid);
            Assert.True(office.components.placement.NeedsToBeBuilt());
            Run("frames 1800");
            Assert.False(office.components.placement.NeedsToBeBuilt());
            Assert.Empty(Game.ctx.sim.support.data.tasks);
        }

        [Fact]
        public void AFloorThatNoPathReachesIsHandedBackAndTheOfficeBelowIsBuilt()
        {
            StartSession();
            Pick("floors", "floor");
            Run("tap " + At(-3, 1), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            var floor = Game.ctx.entityman.Find(Cell(-3, 1).wallId);
            var office = PlaceSmallOffice();
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 3600");
            Assert.False(office.components.placement.NeedsToBeBuilt());
            Assert.True(floor.components.placement.NeedsToBeBuilt());
            Assert.True(Game.ctx.sim.support.DoesTaskExist(SupportTaskType.TaskBuildWall, floor.id));
        }
    }
}
