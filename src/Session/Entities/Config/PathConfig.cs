/*
 * Path settings of a stairs / escalator / elevator / residential connector or a blocker: its kind,
 * origin cell, vertical speed and cost for the navigator, and who may use it.
 */
using Game.Session.Board;

namespace Game.Session.Entities.Config
{
    public class PathConfig : BaseConfig
    {
        public enum Filter
        {
            None,
            HomeOnly,
            WalkersOnly,
            ServiceOnly,
        }

        public PathModType type;
        public GridPos origin;
        public float vspeed = 1f;
        public float vcost = 1f;
        public Filter pathfilter;
        public bool impassable;

        public bool usePathFiltering { get { return pathfilter != Filter.None; } }

        public bool isElevatorAny { get { return type == PathModType.Elevator || type == PathModType.ElevatorWide; } }
    }
}
