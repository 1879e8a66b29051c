// Residents and prestige: an apartment the player places fills from the residents' wait list, its
// household walks home and sleeps there at night; the residents contract pays favors and prestige,
// and the tower's prestige rises with the people in it.
using System.Linq;
using Game.Session.Entities;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class ResidentsTests : SimBooted
    {
        /// <summary>
        /// All peeps whose home id is this unit's id, recomputed on each call.
        /// </summary>
        static Entity[] Household(Entity home) { return G.ctx.entityman.GetCachedPeepEntitiesUnsafe().Where(p => p.data.peep.homeid == home.id).ToArray(); }
        /// <summary>
        /// True when the grid cell under the peep belongs to the home unit.
        /// </summary>
        static bool AtHome(Entity peep, Entity home) { return G.ctx.board.grid.FindGridCellOrNull(peep.data.placement.gridpos).unitId == home.id; }

        [Fact]
        public void AnApartmentFillsFromTheWaitListAndItsHouseholdWalksHomeAndSleepsThere()
        {
            StartSession();
            // Floor from -3 to 2 on row 1 and stairs at (1, 0) give the apartment a floor to stand
            // on and a way up.
            Drag("floors", "floor", -3, 2, 1);
            Place("transport", "path-stairs", 1, 0);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // The second argument bounds each wait; the stairs and the floor cell at (-3, 1) must
            // be built before the apartment is placed.
            Assert.True(RunUntil(() => !UnitAt(1, 0).components.placement.NeedsToBeBuilt() && Built(-3, 1), 36));
            Place("residences", "residence-level-one-low", -2, 1);
            var home = UnitAt(-2, 1);
            Assert.Equal("residence-level-one-low", home.config.template);

            Assert.True(RunUntil(() => home.components.residence.HasResidents, 24));
            // The household is complete once as many peeps name this home as the residence
            // reports, and all of them stand in it.
            Assert.True(RunUntil(() => Household(home).Length == home.components.residence.ResidentCount && Household(home).All(p => AtHome(p, home)), 12));
            // Sleeping is read as the head of each peep's script queue being script-rest-at-home.
            Assert.True(RunUntil(() => Household(home).All(p => AtHome(p, home) && p.components.script.queue.Head?.Name == "script-rest-at-home"), 24));
            Assert.DoesNotContain("Error", Log.ToString());
        }

        [Fact]
        public void TheResidentsContractPaysFavorsAndPrestigeAndThePeopleInTheTowerAddPrestige()
        {
            StartSession();
            // Button #3 signs q3-residents; Escape closes the contracts popup before the
            // maintenance unit is placed.
            Run("click DialogDrawer/Shelf/Contents/Contracts", "frames 10", "click Card/Description/Contents/Button #3", "frames 10", "key Escape", "frames 5");
            Assert.True(G.ctx.quest.IsQuestActive("q3-residents"));
            Place("tools", "support-maintenance-expanded", -3, 0);
            Run("click Canvas/HUDClock/Time/Buttons/SpeedButton3");
            // Once q3-residents completes, 360 more frames let the HUD show 20 favors and 2
            // prestige.
            Assert.True(RunUntil(() => G.ctx.quest.IsQuestCompleted("q3-residents"), 24));
            Run("frames 360");
            string dump = Host.Dump();
            Assert.Contains("Favors/Text \"20 favors\"", dump);
            Assert.Contains("Prestige/Text \"2 prestige\"", dump);
        }
    }
}
