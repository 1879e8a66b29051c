// Building up the tower from the build ribbon: stairs and an elevator between floors that the
// builder reaches and finishes.
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using Xunit;

namespace Game.Tests
{
    public class TowerTests : SimBooted
    {
        [Fact]
        public void StairsAndAnElevatorTakeTheBuilderToTheSecondAndThirdFloorsItFinishes()
        {
            StartSession();
            // Top speed is on from the start, so building goes on during every RunUntil below.
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3", "frames 5");
            int before = Cash;
            // Floor from x=-3 to 1 on floor 1, five tiles at 500, plus stairs at 5000: 2500 + 5000
            // = 7500 is taken.
            Drag("floors", "floor", -3, 1, 1);
            Place("transport", "path-stairs", 1, 0);
            var stairs = UnitAt(1, 0);
            Assert.Equal("path-stairs", stairs.config.template);
            Assert.Equal(before - 5 * 500 - 5000, Cash);
            // All five tiles, -3 to 1, must be built within 24.
            Assert.True(RunUntil(() => Enumerable.Range(-3, 5).All(x => Built(x, 1)), 24));
            // The second floor covers -3 to 0, four tiles, reached by stairs placed at (0,1).
            Drag("floors", "floor", -3, 0, 2);
            Place("transport", "path-stairs", 0, 1);
            Assert.True(RunUntil(() => Enumerable.Range(-3, 4).All(x => Built(x, 2)), 24));

            Pick("transport", "path-elevator");
            // An elevator tapped at floor 3, where there is no floor yet, is refused with the
            // floor-needed hint.
            Run("tap " + At(-1, 3), "frames 5");
            Assert.Contains(global::Game.Services.Loc.Get("ui.mohint.floorneeded"), Host.Dump());
            before = Cash;
            // One elevator piece at x=-1 on each of floors 0 to 2: three at 8000 each, 24000.
            for (int y = 0; y <= 2; y++) Place("transport", "path-elevator", -1, y);
            Assert.Equal(before - 3 * 8000, Cash);
            var car = UnitAt(-1, 1);
            Assert.Equal("path-elevator", car.config.template);
            Assert.True(RunUntil(() => !UnitAt(-1, 2).components.placement.NeedsToBeBuilt() && !car.components.placement.NeedsToBeBuilt(), 24));

            // the builder's next job is on the third floor: it rides the elevator there
            Place("residences", "residence-level-one-studio-med", -3, 2);
            // The first builder peep is followed frame by frame.
            var builder = Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().First(e => e.config.template == "peep-builder");
            bool waited = false, rode = false, opened = false;
            // Runs up to 4000 frames, stopping once the residence on floor 2 is built, and records
            // whether the builder ever waited for the elevator, an elevator piece ever opened, and
            // the builder was ever inside the shaft.
            for (int i = 0; i < 4000 && UnitAt(-3, 2).components.placement.NeedsToBeBuilt(); i++)
            {
                Frames(1);
                var script = builder.components.script.queue.Head;
                waited |= script != null && script.CurrentAction is global::Game.AI.Actions.ActionWaitForElevator;
                opened |= Enumerable.Range(0, 3).Any(y => UnitAt(-1, y).data.path.open);
                var p = Game.ctx.board.grid.WorldPosToGridPosFNotSnapping(builder.data.placement.worldpos);
                // x between -1.5 and 0 is the elevator's column at -1, and y between 0.2 and 1.8
                // lies strictly between floor levels, so a position there means the builder is
                // travelling between floors, not standing on one.
                rode |= p.x > -1.5f && p.x < 0 && p.y > 0.2f && p.y < 1.8f;
            }
            Assert.True(waited && opened && rode);
            Assert.False(UnitAt(-3, 2).components.placement.NeedsToBeBuilt());
        }
    }
}
