// Tall lobby and wallpaper from the floors ribbon; relocating the small office from its info dialog.
using System;
using System.Linq;
using Game.Session.Board;
using Game.Session.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LobbyWallpaperTests : Booted
    {
        /// <summary>
        /// Wallpaper id of the wall entity recorded in the cell at x, y.
        /// </summary>
        static string Paper(int x, int y) { return Game.ctx.entityman.Find(Cell(x, y).wallId).data.floor.wallpaperid; }

        [Fact]
        public void TallLobbyOverTheGroundAndFirstFloorsIsPaidAndWritten()
        {
            StartSession();
            // Adds floor on level 1 from -4 to 4 so the lobby has a floor above the ground to
            // span.
            for (int x = -4; x <= 4; x++) Game.ctx.board.grid.AddFloor(new GridPos(x, 1), true);
            int before = Cash;
            // The drag covers -2 to 0, three cells at 2000 each. Both levels become lobby parts,
            // and the upper wall gets the invisible paper.
            Drag("floors", "lobby-marble", -2, 0, 0);
            Assert.Equal(before - 3 * 2000, Cash);
            Assert.True(Enumerable.Range(-2, 3).All(x => Cell(x, 0).floorType == FloorType.TallLobbyBottom && Cell(x, 1).floorType == FloorType.TallLobbyTop));
            Assert.True(Paper(-2, 0) == "lobby-marble" && Paper(-2, 1) == "invisible" && Cell(-3, 0).floorType == FloorType.Default);
        }

        [Fact]
        public void WallpaperIsPaintedForItsCostAndClearedToNone()
        {
            StartSession();
            int before = Cash;
            // Four cells, from -3 to 0, at 100 each.
            Drag("floors", "wallpaper-white", -3, 0, 0);
            Assert.Equal(before - 4 * 100, Cash);
            Assert.True(Enumerable.Range(-3, 4).All(x => Paper(x, 0) == "wallpaper-white") && Paper(-4, 0) != "wallpaper-white");
            Assert.Contains("[stats] achievement id=ach-wallpaper", Log.ToString());
            // Painting none over -3 and -2 costs nothing and leaves -1 white.
            Drag("floors", "none", -3, -2, 0);
            Assert.True(Paper(-3, 0) == "none" && Paper(-2, 0) == "none" && Paper(-1, 0) == "wallpaper-white");
            Assert.Equal(before - 4 * 100, Cash);
        }

        [Fact]
        public void OfficeIsRelocatedFromItsInfoDialogForFavorsAndCash()
        {
            StartSession();
            Place("offices", "office-small", -4, 0);
            var office = UnitAt(-4, 0);
            // Grants 20 favors so the relocation has favors to spend.
            Game.ctx.sim.player.IncrementTokens(Session.Sim.TokenType.Favors, 20);
            int before = Cash;
            Run("tap " + At(-4, 0), "frames 10", "click Epilogue/Panel/Relocate Button", "frames 10",
                "tap " + At(2, 0), "frames 5", "click HUDPlacementConfirmation/Ok Button", "frames 5");
            // Relocation costs 5000 cash and 2 favors, from 20 down to 18. The office then fills
            // cells 1 to 3 and leaves -4 empty.
            Assert.Equal(before - 5000, Cash);
            Assert.Equal(18, Game.ctx.sim.player.GetTokens(Session.Sim.TokenType.Favors));
            Assert.True(new[] { 1, 2, 3 }.All(x => Cell(x, 0).unitId == office.id) && !Cell(-4, 0).hasUnit);
        }
    }
}
