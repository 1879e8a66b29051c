/*
 * Marquee sign settings: size and offset of its text box, and the text shown by default (a
 * localization key).
 */
using Game.Session.Board;

namespace Game.Session.Entities.Config
{
    public class MarqueeConfig : BaseConfig
    {
        public WorldPos size;
        public WorldPos offset;
        public string defaultmessage;
    }
}
