/*
 * Requirement that decides whether a unit can be added from a given template.
 */
using Game.Session.Entities.Config;

namespace Game.Systems.Requirements
{
    public interface IUnitRequirement : IRequirement
    {
        bool CanAddUnit(EntityTemplate template);
    }
}
