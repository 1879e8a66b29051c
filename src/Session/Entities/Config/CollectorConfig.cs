/*
 * Trash collector settings: a storage room that holds trash (or recycling), or a destroyer that
 * gets rid of it once a day, and how much it holds.
 */
namespace Game.Session.Entities.Config
{
    public class CollectorConfig : BaseConfig
    {
        public enum UnitType
        {
            Storage,
            Destroyer,
        }

        public UnitType type;
        public TrashType item;
        public float capacity = 10f;
        public float destroytime = 3f;      // hour of day a destroyer empties itself
    }
}
