/*
 * Paints a wallpaper onto grid cells at a flat cost per cell, using the floor cursor. An empty
 * wallpaper id is replaced by the no-wallpaper id before the config lookup. When the cursor is
 * created, a message box opens at the camera position. The first successful paint reports an
 * achievement, at most once per mode instance.
 */
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Sim;

namespace Game.Session.Input
{
    public class AddWallpaperInputMode : AbstractMaskingInputMode
    {
        protected WallpaperConfig _wallpaper;
        protected bool _skipachievement;
        public AddWallpaperInputMode(string wallpaperid)
        {
            // Only an empty string is replaced; a null id is passed on unchanged.
            wallpaperid = wallpaperid != string.Empty ? wallpaperid : WallpaperConfig.NO_WALLPAPER_ID;
            _cursortemplate = ctx.entityman.FindTemplate("floor-cursor");
            _wallpaper = FloorUtil.FindWallpaperConfig(wallpaperid);
        }

        #region AbstractPaintInputMode
        public override void GetInfoText(out string title, out string body, out bool delete)
        {
            title = Loc.Get("ui.mode.wallpaper");
            body = Loc.Get(_wallpaper.locdesc) + "\n\n" + Loc.Get("ui.mode.wallpapercost", "cost", Loc.Money((Money) _wallpaper.cost));
            delete = false;
        }

        protected override void CreateCursor()
        {
            base.CreateCursor();
            var worldPos = (WorldPos) serv.camera.GetPosition();
            var fingertext = Loc.Get("ui.mode.fingercursor");
            ShowBoxWithMessage(fingertext, CancelPayAndPaint, worldPos, false, true);
        }
        #endregion

        #region AbstractMaskingInputMode
        protected override bool CanPaintAt(GridPos pos)
        {
            return _grid.CanSetWallpaper(pos, _wallpaper);
        }

        protected override Money GetCostAt(GridPos gridpos)
        {
            return (Money) _wallpaper.cost;
        }

        protected override void PaintTileAt(GridPos gridpos)
        {
            _grid.SetWallpaper(gridpos, _wallpaper);
            // The base class counts a paint only after PayAndPaint, so the count is 0 during the
            // first paint and 1 during the second; `_skipachievement` then keeps the report to
            // once per instance.
            if (_wallpaper != null && _paintcount <= 1 && !_skipachievement)
            {
                serv.achievements.OnAfterWallpaperStarted();
                _skipachievement = true;
            }
        }

        protected override string GetFailedPaintExplanation()
        {
            return Loc.Get("ui.mode.wallpaperfail");
        }
        #endregion
    }
}
