/*
 * Floor helpers: finds a wallpaper (or lobby style) definition of the settings by its id.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Board
{
    public static class FloorUtil
    {
        public static WallpaperConfig FindWallpaperConfig(string id)
        {
            if (id == null)
                return null;

            var wallpapers = Game.serv.globals.settings.wallpapers;
            for (int i = 0, n = wallpapers.Count; i < n; i++)
            {
                if (wallpapers[i].id == id)
                    return wallpapers[i];
            }
            return null;
        }
    }
}
