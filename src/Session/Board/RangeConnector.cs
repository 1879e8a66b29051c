/*
 * A vertical link between two range nodes on different floors, made by an entity (stairs,
 * elevator, utility closet hookup) whose id is eid.
 */
namespace Game.Session.Board
{
    public class RangeConnector
    {
        public RangeNode lower;
        public RangeNode upper;
        public int eid;

        public RangeConnector(RangeNode lower, RangeNode upper, int eid)
        {
            this.lower = lower;
            this.upper = upper;
            this.eid = eid;
        }

        public RangeNode GetOtherEndpointOrNull(RangeNode node)
        {
            if (node == lower) return upper;
            if (node == upper) return lower;
            return null;
        }

        public override string ToString()
        {
            return "conn#" + eid + " " + lower.pos + "-" + upper.pos;
        }
    }
}
