/*
 * Requirement that decides whether a template can be placed at a grid cell with a given root
 * position.
 */
using Game.Session.Board;
using Game.Session.Entities.Config;

namespace Game.Systems.Requirements
{
    public interface IPlacementRequirement : IRequirement
    {
        bool CanPlace(EntityTemplate template, GridCell cell, GridPos root);
    }
}
