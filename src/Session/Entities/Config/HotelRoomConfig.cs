/*
 * Hotel room settings: how long housekeeping takes to clean it.
 */
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class HotelRoomConfig : BaseConfig
    {
        public GameStateModifierConfig cleanhours;
    }
}
