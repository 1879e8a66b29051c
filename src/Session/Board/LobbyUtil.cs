/*
 * Tall lobby helpers. A tall lobby column is two or three stacked floor cells turned into one
 * space: a bottom cell with the lobby's wallpaper, then (for three) a middle cell, then a top
 * cell, the upper ones with an invisible wallpaper.
 */
using Game.Session.Entities;
using Game.Session.Entities.Config;

namespace Game.Session.Board
{
    public static class LobbyUtil
    {
        // The column rooted at pos must be plain, built, empty floor for the lobby's whole height
        public static bool CanSetLobby(GridPos pos, WallpaperConfig wallpaper)
        {
            if (wallpaper == null || !Game.ctx.scenario.board.lot.IsInsideBoundaries(pos))
                return false;

            Grid grid = Game.ctx.board.grid;
            int height = wallpaper.lobbyheight < 2 ? 2 : wallpaper.lobbyheight;
            for (int dy = 0; dy < height; dy++)
            {
                GridCell cell = grid.FindGridCellOrNull(pos.Add(0, dy));
                if (cell == null || !cell.hasFloorNormal || cell.hasUnit || !cell.hasWall)
                    return false;

                Entity wall = Game.ctx.entityman.Find(cell.wallId);
                if (wall == null || wall.components.placement.NeedsToBeBuilt())
                    return false;
            }
            return true;
        }

        public static void WriteLobbyCell(GridCell cell, FloorType ft, WallpaperConfig wallpaper)
        {
            if (cell == null)
                return;

            Grid grid = Game.ctx.board.grid;
            cell.AddFloor(ft);
            if (wallpaper != null && cell.hasWall)
            {
                grid.SetWallpaper(cell.pos, wallpaper);
            }
            grid.UpdateWall(cell, true);
        }

        public static GridCell FindLobbyBottom(GridCell cell)
        {
            GridCell current = cell;
            while (current != null && current.hasLobby && current.floorType != FloorType.TallLobbyBottom)
            {
                current = current.GetDownNeighbor();
            }
            return (current != null && current.floorType == FloorType.TallLobbyBottom) ? current : cell;
        }

        public static bool LobbyEmpty(GridCell bottom)
        {
            bool empty = true;
            ForEachLobbyCell(bottom, cell => { empty = empty && !cell.hasUnit; });
            return empty;
        }

        // Turns the lobby column back into plain floors without wallpaper
        public static void UnwriteLobby(GridCell bottom)
        {
            Grid grid = Game.ctx.board.grid;
            WallpaperConfig none = FloorUtil.FindWallpaperConfig(WallpaperConfig.NO_WALLPAPER_ID);
            ForEachLobbyCell(bottom, cell =>
            {
                cell.AddFloor(FloorType.Default);
                if (none != null && cell.hasWall)
                {
                    grid.SetWallpaper(cell.pos, none);
                }
                grid.UpdateWall(cell, true);
            });
        }

        // Refreshes the wall of the neighbor dx cells over when its floor is of type ft
        public static void MaybeUpdateNeighbors(GridCell cell, int dx, bool checkNeighbors, FloorType ft)
        {
            Grid grid = Game.ctx.board.grid;
            GridCell neighbor = grid.FindGridCellOrNull(cell.pos.Add(dx, 0));
            if (neighbor != null && neighbor.hasFloor && neighbor.floorType == ft && neighbor.hasWall)
            {
                grid.UpdateWall(neighbor, checkNeighbors);
            }
        }

        private static void ForEachLobbyCell(GridCell bottom, System.Action<GridCell> proc)
        {
            if (bottom == null || bottom.floorType != FloorType.TallLobbyBottom)
                return;

            proc(bottom);
            GridCell cell = bottom.GetUpNeighbor();
            while (cell != null && (cell.floorType == FloorType.TallLobbyMiddle || cell.floorType == FloorType.TallLobbyTop))
            {
                proc(cell);
                if (cell.floorType == FloorType.TallLobbyTop)
                    break;
                cell = cell.GetUpNeighbor();
            }
        }
    }
}
