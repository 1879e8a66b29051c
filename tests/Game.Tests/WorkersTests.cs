// Office workers: a tenant's workers come to its office in the working hours, work there, and leave after hours.
using System;
using System.Linq;
using Game.Session.Entities;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class WorkersTests : SimBooted
    {
        [Fact]
        public void ALawFirmsWorkersComeToWorkInTheOfficeHoursAndLeaveAfter()
        {
            StartSession();
            MoveInOfficeAt(2);
            var law = UnitAt(2, 0);
            Assert.Equal("office-law", law.config.template);
            // Resolves the workplace's worker ids to entities on each call, so every poll sees the
            // current roster.
            Func<Entity[]> workers = () => law.data.workplace.workers.Select(w => G.ctx.entityman.Find(w.id)).ToArray();
            // A worker counts as at work when the grid cell under its position belongs to the law
            // office unit.
            Func<Entity, bool> atWork = p => G.ctx.board.grid.FindGridCellOrNull(p.data.placement.gridpos).unitId == law.id;
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Passes once all three workers stand on office cells with the workstation script at
            // the head of their queue.
            Assert.True(RunUntil(() => workers().Length == 3 && workers().All(p => atWork(p) && p.components.script.queue.Head?.Name == "script-do-work-at-workstation"), 36));
            // Arrival must fall inside hours 8 to 17 inclusive.
            Assert.InRange(G.ctx.clock.currentHourOfDay, 8, 17);
            // After hour 18, no worker may remain on an office cell.
            Assert.True(RunUntil(() => G.ctx.clock.currentHourOfDay >= 18 && !workers().Any(atWork), 12));
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
