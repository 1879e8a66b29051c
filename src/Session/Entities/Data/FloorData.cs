/*
 * Saved state of a floor tile: the wallpaper painted on it (null: none).
 */
namespace Game.Session.Entities.Data
{
    public class FloorData
    {
        public string wallpaperid;
    }
}
