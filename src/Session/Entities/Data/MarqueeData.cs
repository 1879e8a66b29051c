/*
 * Saved state of a marquee sign: the player's own message (null: the default one).
 */
namespace Game.Session.Entities.Data
{
    public class MarqueeData
    {
        public string playermessage;
    }
}
