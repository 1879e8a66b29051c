/*
 * Path modifier kinds, such as stairs, escalators, elevators and blockers, with None as zero.
 */
namespace Game.Session.Entities.Config
{
    public enum PathModType
    {
        None,
        Stairs,
        Escalator,
        Elevator,
        Residential,
        Blocker,
        ElevatorWide,
    }
}
