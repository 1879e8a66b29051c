// Visitors: while a shop and a restaurant are open, visitors come from the bus stop, are served,
// and walk back to the street and leave.
using System.Linq;
using Game.Session.Entities;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class VisitorsTests : SimBooted
    {
        /// <summary>
        /// Called inside RunUntil, so each poll sees the peeps present at that moment.
        /// </summary>
        static Entity[] Visitors(string template) { return G.ctx.entityman.GetCachedPeepEntitiesUnsafe().Where(p => p.config.template == template).ToArray(); }

        [Fact]
        public void VisitorsComeToAShopAndARestaurantAreServedAndLeave()
        {
            StartSession();
            // Power runs from -2 to 6 on row 0, under both the shop at -1 and the restaurant at 4.
            Drag("utilities", "pipe-power", -2, 6, 0);
            Place("shops", "restaurant-level-one-b", 4, 0);
            Place("shops", "retail-level-one-a", -1, 0);
            var diner = UnitAt(4, 0);
            var shop = UnitAt(-1, 0);
            Assert.Equal("restaurant-level-one-b", diner.config.template);
            Assert.Equal("retail-level-one-a", shop.config.template);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");

            Entity shopper = null, eater = null;
            // The assignment inside the condition keeps the first shopper found once one exists.
            Assert.True(RunUntil(() => (shopper = Visitors("peep-visitor-shopper").FirstOrDefault()) != null, 24));
            // That shopper must be visiting this shop.
            Assert.Equal(shop.id, shopper.data.peep.visitid);
            Assert.True(RunUntil(() => shop.data.service.today.customers > 0, 3));
            Assert.True(RunUntil(() => shopper.data.peep.happiness.goal == 1f, 1)); // the good visit's thought
            // The shopper has left once the entity manager no longer finds its id.
            Assert.True(RunUntil(() => G.ctx.entityman.Find(shopper.id) == null, 3));

            Assert.True(RunUntil(() => (eater = Visitors("peep-visitor-diner").FirstOrDefault()) != null, 24));
            Assert.True(RunUntil(() => diner.data.service.today.customers > 0, 3));
            Assert.True(RunUntil(() => G.ctx.entityman.Find(eater.id) == null, 8));
            // At least two visitors, the shopper and the diner, are counted as spawned.
            Assert.True(G.ctx.sim.spawners.CountSpawnedVisitors(true) >= 2);
            Assert.DoesNotContain("Error", Log.ToString());
        }
    }
}
