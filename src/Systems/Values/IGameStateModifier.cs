/*
 * Modifier that maps a base float to a new float without an entity or position input.
 */
namespace Game.Systems.Values
{
    public interface IGameStateModifier
    {
        float Apply(float baseValue);
    }
}
