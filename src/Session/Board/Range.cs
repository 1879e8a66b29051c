/*
 * A contiguous horizontal span of cells on one floor, of one range kind (walkable floor for
 * navigation, or one utility's pipe). Cells run from left up to but not including right. Nodes
 * mark the cells where connectors (stairs, elevators, utility hookups) join it to other ranges.
 */
using System.Collections.Generic;

namespace Game.Session.Board
{
    public class Range
    {
        public RangeType type;
        public int y;
        public int left;
        public int right;
        // utilities: whether this pipe is fed from the network
        public bool infraactive;
        public List<RangeNode> nodes = new List<RangeNode>();

        public int width { get { return right - left; } }

        public Range(RangeType type, int y, int left, int right)
        {
            this.type = type;
            this.y = y;
            this.left = left;
            this.right = right;
        }

        public bool Contains(int x)
        {
            return x >= left && x < right;
        }

        public bool Contains(GridPos pos)
        {
            return pos.y == y && Contains(pos.x);
        }

        public bool IsEndpoint(GridPos pos)
        {
            return pos.y == y && (pos.x == left || pos.x == right - 1);
        }

        public RangeNode FindNodeAt(GridPos pos)
        {
            for (int i = 0, n = nodes.Count; i < n; i++)
            {
                if (nodes[i].pos == pos)
                    return nodes[i];
            }
            return null;
        }

        public RangeNode FindOrMakeNodeAt(GridPos pos)
        {
            RangeNode node = FindNodeAt(pos);
            if (node == null)
            {
                node = new RangeNode(pos, this);
                nodes.Add(node);
            }
            return node;
        }

        // The connector from the node at pos to a node in other, or null
        public RangeConnector FindConnection(GridPos pos, Range other)
        {
            RangeNode node = FindNodeAt(pos);
            if (node == null || other == null)
                return null;

            for (int i = 0, n = node.connectors.Count; i < n; i++)
            {
                RangeNode end = node.connectors[i].GetOtherEndpointOrNull(node);
                if (end != null && end.range == other)
                    return node.connectors[i];
            }
            return null;
        }

        public RangeConnector MakeConnection(GridPos pos, Range other, GridPos otherpos, int eid)
        {
            RangeNode a = FindOrMakeNodeAt(pos);
            RangeNode b = other.FindOrMakeNodeAt(otherpos);
            RangeConnector conn = (a.pos.y <= b.pos.y) ? new RangeConnector(a, b, eid) : new RangeConnector(b, a, eid);
            a.connectors.Add(conn);
            b.connectors.Add(conn);
            return conn;
        }

        // Unhooks the connector from both ends; nodes left without connectors go away
        public void RemoveConnection(RangeConnector conn)
        {
            Detach(conn.lower, conn);
            Detach(conn.upper, conn);
        }

        private static void Detach(RangeNode node, RangeConnector conn)
        {
            node.connectors.Remove(conn);
            if (node.connectors.Count == 0 && node.range != null)
            {
                node.range.nodes.Remove(node);
                node.range = null;
            }
        }

        public override string ToString()
        {
            return type + "[" + left + ".." + right + ")@" + y;
        }
    }
}
