/*
 * Base modifier that maps a base float to a new float for a given entity.
 */
using Game.Session.Entities;

namespace Game.Systems.Values
{
    public interface ISmartValueModifier
    {
        float Apply(float baseValue, Entity e);
    }
}
