/*
 * The ranges of one floor, kept per range kind. Adding a span merges it with the ranges it
 * touches; removing a cell splits its range in two and drops the nodes at that cell.
 */
using System.Collections.Generic;

namespace Game.Session.Board
{
    /// <summary>
    /// Holds one list of ranges per RangeType, indexed by the enum's int value up to TOTAL, and
    /// looks ranges up by linear scan. AddRange folds every range it overlaps or touches into one
    /// new range, carrying over their nodes. RemoveCell first deletes the nodes on that cell
    /// together with their connectors, unhooking the far ends too, which may sit on other floors,
    /// and then splits what remains.
    /// </summary>
    public class RangeFloor
    {
        public int y { get; private set; }
        private List<Range>[] _ranges;

        public RangeFloor(int y)
        {
            this.y = y;
            _ranges = new List<Range>[(int)RangeType.TOTAL];
            for (int i = 0; i < _ranges.Length; i++)
            {
                _ranges[i] = new List<Range>();
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy; RangeTracker.Save iterates it directly.
        /// </summary>
        public List<Range> GetRangesUnsafe(RangeType type)
        {
            return _ranges[(int)type];
        }

        public Range FindRange(RangeType type, int x)
        {
            var list = _ranges[(int)type];
            for (int i = 0, n = list.Count; i < n; i++)
            {
                if (list[i].Contains(x))
                    return list[i];
            }
            return null;
        }

        // Adds cells left..right-1, merging every range of the kind that overlaps or touches them
        public Range AddRange(RangeType type, int y, int left, int right)
        {
            var list = _ranges[(int)type];
            // The merged range takes this floor's y; the y argument is not read.
            var merged = new Range(type, this.y, left, right);
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Range r = list[i];
                // Because right is exclusive, a range that ends where the new one starts still
                // merges: existing [3..5) plus new [5..7) gives [3..7), while [3..4) plus [5..7)
                // stays apart.
                if (r.right < merged.left || r.left > merged.right)
                    continue;

                merged.left = System.Math.Min(merged.left, r.left);
                merged.right = System.Math.Max(merged.right, r.right);
                merged.infraactive = merged.infraactive || r.infraactive;
                // Passing int.MinValue moves every node of r into the merged range; the backward
                // loop keeps RemoveAt from skipping entries.
                MoveNodes(r, merged, int.MinValue);
                list.RemoveAt(i);
            }
            list.Add(merged);
            return merged;
        }

        // Takes the cell at x out of its range, splitting the range around it
        public void RemoveCell(RangeType type, int x)
        {
            Range r = FindRange(type, x);
            if (r == null)
                return;

            // Nodes on the removed cell go first, with their connectors, so neither part of the
            // split keeps a node there.
            for (int i = r.nodes.Count - 1; i >= 0; i--)
            {
                if (r.nodes[i].pos.x == x)
                    RemoveNodeAndAllItsConnections(r.nodes[i]);
            }

            var list = _ranges[(int)type];
            // Example: r = [2..8) and x = 5 gives a new [6..8) holding the nodes right of 5, and r
            // becomes [2..5); with x = 7 no right part is made; with r = [5..6) and x = 5, r
            // shrinks to width 0 and is dropped.
            if (x + 1 < r.right)
            {
                var rightpart = new Range(type, y, x + 1, r.right);
                rightpart.infraactive = r.infraactive;
                MoveNodes(r, rightpart, x);
                list.Add(rightpart);
            }

            r.right = x;
            if (r.width <= 0)
            {
                list.Remove(r);
            }
        }

        public void RemoveNodeAndAllItsConnections(RangeNode node)
        {
            // Each connector is unhooked at both ends; a far node left with none is taken out of
            // its own range, which may be on another floor.
            for (int i = node.connectors.Count - 1; i >= 0; i--)
            {
                var conn = node.connectors[i];
                var other = conn.GetOtherEndpointOrNull(node);
                node.connectors.RemoveAt(i);
                if (other != null)
                {
                    other.connectors.Remove(conn);
                    if (other.connectors.Count == 0 && other.range != null)
                    {
                        other.range.nodes.Remove(other);
                        other.range = null;
                    }
                }
            }
            if (node.range != null)
            {
                node.range.nodes.Remove(node);
                node.range = null;
            }
        }

        public void Clear()
        {
            for (int i = 0; i < _ranges.Length; i++)
            {
                _ranges[i].Clear();
            }
        }

        // moves the nodes of from that lie right of afterx into to
        private static void MoveNodes(Range from, Range to, int afterx)
        {
            for (int i = from.nodes.Count - 1; i >= 0; i--)
            {
                var node = from.nodes[i];
                if (node.pos.x > afterx)
                {
                    from.nodes.RemoveAt(i);
                    node.range = to;
                    to.nodes.Add(node);
                }
            }
        }
    }
}
