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
        /// <summary>
        /// The first peep whose template is peep-builder, or null; looked up afresh on each access.
        /// </summary>
        static Entity Builder { get { return Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().FirstOrDefault(e => e.config.template == "peep-builder"); } }
        /// <summary>
        /// The unit covering cell (-4, -1) on the starting board, expected below to be the
        /// construction office.
        /// </summary>
        static Entity Office { get { return UnitAt(-4, -1); } }

        [Fact]
        public void TheBuilderWalksFromTheBusStopDownTheStairsToItsOffice()
        {
            StartSession();
            // Speed button 3 runs the clock fast; after 20 frames the builder is expected on row
            // 0.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 20");
            var builder = Builder;
            var start = builder.data.placement.gridpos;
            Assert.Equal(0, start.y);
            Assert.Equal("support-construction", Office.config.template);
            Run("frames 100");
            // After 100 frames its x is greater than at the start, so it has moved along the row.
            Assert.True(builder.data.placement.gridpos.x > start.x);
            Run("frames 300");
            // After 300 more frames the cell under the builder must belong to the office's unit
            // id.
            Assert.Equal(Office.id, Game.ctx.board.grid.FindGridCellOrNull(builder.data.placement.gridpos).unitId);
        }

        [Fact]
        public void AnOfficeOnTheGroundFloorIsBuiltByTheBuilder()
        {
            StartSession();
            Place("offices", "office-small", -4, 0);
            var office = UnitAt(-4, 0);
            // A freshly placed office is not built yet, and a build task targeting it waits in the
            // support queue.
            Assert.True(office.components.placement.NeedsToBeBuilt());
            Assert.True(Game.ctx.sim.support.IsTargetTaskWaiting(SupportTaskType.TaskBuild, office.id));
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 600");
            // At 600 frames the builder holds the build task for this office but hasn't finished
            // it; after 1800 more it has, and the task list is empty.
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
            Place("floors", "floor", -3, 1);
            // The floor entity is looked up by the wall id of cell (-3, 1).
            var floor = Game.ctx.entityman.Find(Cell(-3, 1).wallId);
            Place("offices", "office-small", -4, 0);
            var office = UnitAt(-4, 0);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 3600");
            // The office on row 0 gets built even though the floor at (-3, 1), which no path
            // reaches, stays unbuilt with its build-wall task still existing.
            Assert.False(office.components.placement.NeedsToBeBuilt());
            Assert.True(floor.components.placement.NeedsToBeBuilt());
            Assert.True(Game.ctx.sim.support.DoesTaskExist(SupportTaskType.TaskBuildWall, floor.id));
        }
    }
}
