/*
 * Prestige a unit gives: from start to end over its first days, and the penalties when its tenant
 * moves out or is evicted.
 */
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class PrestigeConfig : BaseConfig
    {
        public SmartValueConfig start = new SmartValueConfig();
        public SmartValueConfig end = new SmartValueConfig();
        public SmartValueConfig days = new SmartValueConfig();
        public SmartValueConfig penaltymoveout;
        public SmartValueConfig penaltyeviction;
    }
}
