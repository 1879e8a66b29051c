// Units from the build ribbon: a shop, restaurants, an apartment and decorations, each placed for its
// cost, and a bad spot of each refused with its requirement's hint.
using Game.Session.Board;
using Game.Session.Entities;
using Xunit;

namespace Game.Tests
{
    public class UnitsTests : Booted
    {
        /// <summary>
        /// The hint is the explanation text of the template's first placement requirement, which a
        /// refused placement must show in the UI.
        /// </summary>
        static string Hint(string template) { return Game.ctx.entityman.FindTemplate(template).placement.reqs[0].Explain().text; }

        [Fact]
        public void ShopRestaurantsApartmentAndDecorationsArePlacedForTheirCostAndBadSpotsRefusedWithTheirHints()
        {
            StartSession();
            // Floors are added straight through the grid on row 1 from -8 to 4, so the residence
            // and the seating at y=1 have floor without any building.
            for (int x = -8; x <= 4; x++) Game.ctx.board.grid.AddFloor(new GridPos(x, 1), true);
            int before = Cash;

            // Each refused spot must show that unit's own hint, and a refused placement is not
            // charged.
            Assert.False(Place("shops", "retail-level-one-a", -6, -1));
            Assert.Contains(Hint("retail-level-one-a"), Host.Dump());
            Assert.True(Place("shops", "retail-level-one-a", -6, 0));
            Assert.True(Place("shops", "restaurant-level-one-a", -3, 0));
            Assert.True(Place("shops", "restaurant-level-one-b", 1, 0));
            Assert.False(Place("residences", "residence-level-one-low", 1, -1));
            Assert.Contains(Hint("residence-level-one-low"), Host.Dump());
            Assert.True(Place("residences", "residence-level-one-low", -4, 1));
            Assert.False(Place("deco", "deco-plaza-tree-medium", 4, 0));
            Assert.Contains(Hint("deco-plaza-tree-medium"), Host.Dump());
            Assert.True(Place("deco", "deco-plaza-tree-medium", 12, 0));
            Assert.True(Place("deco", "deco-seating-blue", 3, 1));

            Assert.Equal("retail-level-one-a", UnitAt(-6, 0).config.template);
            Assert.Equal("restaurant-level-one-a", UnitAt(-3, 0).config.template);
            Assert.Equal("restaurant-level-one-b", UnitAt(1, 0).config.template);
            Assert.Equal("residence-level-one-low", UnitAt(-4, 1).config.template);
            Assert.Equal("deco-plaza-tree-medium", UnitAt(12, 0).config.template);
            Assert.Equal("deco-seating-blue", UnitAt(3, 1).config.template);
            // Six charges totalling 75000 are taken, one for each accepted placement; the three
            // refused ones cost nothing.
            Assert.Equal(before - 15000 - 12000 - 25000 - 20000 - 2000 - 1000, Cash);
            // The two restaurants must differ in their first tag.
            Assert.NotEqual(UnitAt(-3, 0).config.unit.tags[0], UnitAt(1, 0).config.unit.tags[0]);
        }
    }
}
