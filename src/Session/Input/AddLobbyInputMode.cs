/*
 * Paints tall lobbies two or three cells high with a chosen wallpaper. The constructor resolves
 * the wallpaper, falling back to the invisible one with a warning, and takes the lobby height from
 * it. The height picks the cursor template, and the wallpaper's solidity picks the invisible
 * wallpaper used on the upper cells. When the cursor is created, a message box opens at the camera
 * position. Each painted cell becomes a lobby bottom, with middle and top cells written above it.
 */
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Util;

namespace Game.Session.Input
{
    public class AddLobbyInputMode : AbstractMaskingInputMode
    {
        private readonly int _height;
        private readonly WallpaperConfig _wallpaper;
        private readonly WallpaperConfig _invis;

        public AddLobbyInputMode(string wallpaperId)
        {
            _wallpaper = FloorUtil.FindWallpaperConfig(wallpaperId);

            if (_wallpaper == null)
            {
                Logger.Warning("Invalid wallpaper ID: " + wallpaperId);
                _wallpaper = FloorUtil.FindWallpaperConfig(WallpaperConfig.INVISIBLE_ID);
            }

            var height = _wallpaper.lobbyheight;
            // Upper cells get the invisible variant that matches the chosen wallpaper's solidity:
            // plain for solid wallpaper, glass otherwise.
            var invizid = _wallpaper.solid ? WallpaperConfig.INVISIBLE_ID : WallpaperConfig.INVISIBLE_GLASS_ID;
            // Height 2 selects the 2-cell cursor; any other height selects the 3-cell one, and
            // PaintTileAt likewise treats anything but 2 as three cells.
            var lobbycursor = height == 2 ? "talllobby-cursor-2" : "talllobby-cursor-3";
            _cursortemplate = ctx.entityman.FindTemplate(lobbycursor);
            _invis = FloorUtil.FindWallpaperConfig(invizid);
            _height = height;
        }

        #region AbstractPaintInputMode

        public override void GetInfoText(out string title, out string body, out bool delete)
        {
            title = Loc.Get("ui.mode.lobby", "height", _height);
            body = Loc.Get(_wallpaper.locdesc) + "\n\n";
            body = body + Loc.Get("ui.mode.cost", "cost", _wallpaper.cost);
            delete = false;
        }

        protected override void CreateCursor()
        {
            base.CreateCursor();
            var worldPos = (WorldPos) serv.camera.GetPosition();
            var fingertext = Loc.Get("ui.mode.fingercursor");
            // The box shows the finger hint at the camera centre, with CancelPayAndPaint as its
            // callback.
            ShowBoxWithMessage(fingertext, CancelPayAndPaint, worldPos, false, true);
        }

        #endregion

        #region AbstractMaskingInputMode

        protected override Money GetCostAt(GridPos gridpos)
        {
            // Every cell costs the wallpaper's flat price, whatever its position.
            return (Money) _wallpaper.cost;
        }

        protected override bool CanPaintAt(GridPos gridpos)
        {
            return LobbyUtil.CanSetLobby(gridpos, _wallpaper);
        }

        protected override void PaintTileAt(GridPos gridpos)
        {
            GridCell cellB = _grid.FindGridCellOrNull(gridpos);
            // Only the bottom cell shows the chosen wallpaper; the cells above get the invisible
            // variant.
            LobbyUtil.WriteLobbyCell(cellB, FloorType.TallLobbyBottom, _wallpaper);

            if (_height == 2)
            {
                LobbyUtil.WriteLobbyCell(cellB.GetUpNeighbor(), FloorType.TallLobbyTop, _invis);
            }
            else
            {
                GridCell cellM = cellB.GetUpNeighbor();
                LobbyUtil.WriteLobbyCell(cellM, FloorType.TallLobbyMiddle, _invis);
                LobbyUtil.WriteLobbyCell(cellM.GetUpNeighbor(), FloorType.TallLobbyTop, _invis);
            }
        }

        protected override string GetFailedPaintExplanation()
        {
            return Loc.Get("ui.mohint.lobby.failure");
        }

        protected override string GetMarkerAnimation(bool valid)
        {
            return valid ? "default" : "error";
        }

        #endregion
    }
}
