/*
 * Satisfaction modifier that also says whether its effect counts as positive.
 */
namespace Game.Systems.Values
{
    public interface IMoveInExplanationProvider : ISatisfactionModifier, ISmartValueModifier
    {
        bool IsPositive();
    }
}
