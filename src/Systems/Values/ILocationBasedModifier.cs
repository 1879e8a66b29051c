/*
 * Modifier that maps a base value using a grid position and an entity template.
 */
using Game.Session.Board;
using Game.Session.Entities.Config;

namespace Game.Systems.Values
{
    public interface ILocationBasedModifier
    {
        float Apply(float baseValue, GridPos pos, EntityTemplate template);
    }
}
