/*
 * One wallpaper (or lobby style) from the settings: id, the animation names for the front and the
 * side piece, its cost and text, and for lobbies which tall-lobby part it is and its height.
 */
namespace Game.Session.Entities.Config
{
    public class WallpaperConfig
    {
        public const string NO_WALLPAPER_ID = "none";
        public const string INVISIBLE_ID = "invisible";
        public const string INVISIBLE_GLASS_ID = "invisible-glass";

        public enum LobbyType
        {
            None,
            Bottom,
            MiddleOrTop,
        }

        public string id;
        public string animfront;
        public string animside;
        public string locdesc;
        public int cost;
        public LobbyType lobbytype;
        public int lobbyheight;
        public bool solid;
    }
}
