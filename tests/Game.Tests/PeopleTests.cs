// People and support: the construction office's worker comes from the bus stop, walks down the stairs to
// its office, and builds what the player placed; a floor that no path reaches doesn't hold it up.
using System;
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Sim;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PeopleTests : Booted
    {
        static Entity Builder { get { return Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().FirstOrDefault(e => e.config.template == "peep-builder"); } }
        static Entity Office { get { return Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new GridPos(-4, -1)).unitId); } }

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

        [Fact]
        public void AnOfficeOnTheGroundFloorIsBuiltByTheBuilder()
        {
            StartSession();
            Run("click Back Button/Button", "frames 30", "click Contents/offices", "frames 30", "click Contents/office-small", "frames 10");
            Vector3 a = Camera.main.WorldToScreenPoint(Game.ctx.board.grid.GridPosFToWorldPos(new GridPosF(-3.5f, 0.5f)));
            Run(FormattableString.Invariant($"tap {a.x} {a.y}"), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            var office = Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new GridPos(-4, 0)).unitId);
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
            Run("click Back Button/Button", "frames 30", "click Contents/floors", "frames 30", "click Contents/floor", "frames 10");
            Vector3 a = Camera.main.WorldToScreenPoint(Game.ctx.board.grid.GridPosFToWorldPos(new GridPosF(-2.5f, 1.5f)));
            Run(FormattableString.Invariant($"tap {a.x} {a.y}"), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            var floor = Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new GridPos(-3, 1)).wallId);
            Run("click Back Button/Button", "frames 30", "click Contents/offices", "frames 30", "click Contents/office-small", "frames 10");
            a = Camera.main.WorldToScreenPoint(Game.ctx.board.grid.GridPosFToWorldPos(new GridPosF(-3.5f, 0.5f)));
            Run(FormattableString.Invariant($"tap {a.x} {a.y}"), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            var office = Game.ctx.entityman.Find(Game.ctx.board.grid.FindGridCellOrNull(new GridPos(-4, 0)).unitId);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 3600");
            Assert.False(office.components.placement.NeedsToBeBuilt());
            Assert.True(floor.components.placement.NeedsToBeBuilt());
            Assert.True(Game.ctx.sim.support.DoesTaskExist(SupportTaskType.TaskBuildWall, floor.id));
        }
    }
}
