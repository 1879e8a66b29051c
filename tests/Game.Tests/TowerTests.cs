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

        // runs the game, closing the daily budget popup that pauses it at midnight
        void Frames(int n)
        {
            Run("frames " + n);
            if (Host.Find<UnityEngine.UI.Button>("BudgetPopup/Panel/Close Button") != null) Run("click BudgetPopup/Panel/Close Button", "frames 2");
        }

        void Until(System.Func<bool> done, int max)
        {
            for (int i = 0; i < max && !done(); i += 100) Frames(100);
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
            var stairs = UnitAt(1, 0);
            Assert.Equal("path-stairs", stairs.config.template);
            Assert.Equal(before - 5 * 500 - 5000, Cash);
            Until(() => Enumerable.Range(-3, 5).All(x => Built(x, 1)), 20000);
            Floor(-3, 0, 2);
            Place("transport", "path-stairs", 0, 1);
            Until(() => Enumerable.Range(-3, 4).All(x => Built(x, 2)), 20000);

            Pick("transport", "path-elevator");
            Run("tap " + At(-1, 3), "frames 5");
            Assert.Contains(global::Game.Services.Loc.Get("ui.mohint.floorneeded"), Host.Dump());
            before = Cash;
            for (int y = 0; y <= 2; y++) Place("transport", "path-elevator", -1, y);
            Assert.Equal(before - 3 * 8000, Cash);
            var car = UnitAt(-1, 1);
            Assert.Equal("path-elevator", car.config.template);
            Until(() => !UnitAt(-1, 2).components.placement.NeedsToBeBuilt() && !car.components.placement.NeedsToBeBuilt(), 20000);

            // the builder's next job is on the third floor: it rides the elevator there
            Place("residences", "residence-level-one-studio-med", -3, 2);
            var builder = Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().First(e => e.config.template == "peep-builder");
            bool waited = false, rode = false, opened = false;
            for (int i = 0; i < 4000 && UnitAt(-3, 2).components.placement.NeedsToBeBuilt(); i++)
            {
                Frames(1);
                var script = builder.components.script.queue.Head;
                waited |= script != null && script.CurrentAction is global::Game.AI.Actions.ActionWaitForElevator;
                opened |= Enumerable.Range(0, 3).Any(y => UnitAt(-1, y).data.path.open);
                var p = Game.ctx.board.grid.WorldPosToGridPosFNotSnapping(builder.data.placement.worldpos);
                rode |= p.x > -1.5f && p.x < 0 && p.y > 0.2f && p.y < 1.8f;
            }
            Assert.True(waited && opened && rode);
            Assert.False(UnitAt(-3, 2).components.placement.NeedsToBeBuilt());
        }
    }
}
