/*
 * Vending machine settings: how far people walk to it.
 */
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class VendingConfig : BaseConfig
    {
        public GameStateModifierConfig maxdistance;
    }
}
