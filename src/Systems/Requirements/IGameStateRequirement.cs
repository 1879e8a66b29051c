/*
 * Requirement checked against a calling entity, which also gives a satisfaction offset for
 * failure.
 */
using Game.Session.Entities;

namespace Game.Systems.Requirements
{
    public interface IGameStateRequirement : IRequirement
    {
        bool IsSatisfied(Entity caller);

        float SatisfactionOffsetOnFailure();
    }
}
