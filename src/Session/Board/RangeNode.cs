/*
 * A cell of a range where one or more connectors attach. Also carries the per-search path
 * finding state (costs, open/closed status, the node it was reached from).
 */
using System.Collections.Generic;

namespace Game.Session.Board
{
    public class RangeNode
    {
        public enum Status
        {
            None,
            InOpenSet,
            InClosedSet,
        }

        public struct NavState
        {
            public float f;
            public float g;
            public float h;
            public Status status;
            public RangeNode previous;
        }

        public GridPos pos;
        public Range range;
        public List<RangeConnector> connectors = new List<RangeConnector>();
        public NavState nav;

        public RangeNode(GridPos pos, Range range)
        {
            this.pos = pos;
            this.range = range;
            ResetNav();
        }

        public void ResetNav()
        {
            nav.f = float.PositiveInfinity;
            nav.g = float.PositiveInfinity;
            nav.h = float.PositiveInfinity;
            nav.status = Status.None;
            nav.previous = null;
        }

        public void SetNavFGHValues(float g, float h)
        {
            nav.g = g;
            nav.h = h;
            nav.f = g + h;
        }

        public override string ToString()
        {
            return "node" + pos;
        }
    }
}
