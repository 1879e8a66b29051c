/*
 * All ranges of the board, one RangeFloor per grid floor: walkable spans for navigation and the
 * utility pipes, with the connectors between floors. Saved with the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Services;

namespace Game.Session.Board
{
    /// <summary>
    /// Maps a grid floor y to the index y minus the map bottom in a list of RangeFloors built once
    /// in Initialize, one for each floor from mapbottom up to maptop. A y outside that span yields
    /// no floor, so lookups return null and edits there do nothing. Save flattens every range and
    /// connector into Hashtables of plain ints and bools. Load clears all floors, rebuilds the
    /// ranges through AddRange, and then reconnects each saved connector by finding the ranges that
    /// contain its two end positions, since the saved data holds positions rather than range
    /// references.
    /// </summary>
    public class RangeTracker : SubManager<BoardManager>, ISaveLoadProvider
    {
        private List<RangeFloor> _floors;
        private int _bottom;

        public void Initialize(BoardManager board)
        {
            // Example: with mapbottom -5, floor y = -5 is index 0 and y = 3 is index 8.
            _bottom = board.grid.mapbottom;
            _floors = new List<RangeFloor>(board.grid.mapheight);
            for (int y = board.grid.mapbottom; y < board.grid.maptop; ++y)
            {
                _floors.Add(new RangeFloor(y));
            }
        }

        public void Release()
        {
            _floors.ForEach(f => f.Clear());
            _floors.Clear();
            _floors = null;
        }

        public List<RangeFloor> GetAllFloorsUnsafe()
        {
            return _floors;
        }

        public RangeFloor GetFloor(int y)
        {
            int index = y - _bottom;
            return (index >= 0 && index < _floors.Count) ? _floors[index] : null;
        }

        public RangeFloor GetFloor(Range range)
        {
            return GetFloor(range.y);
        }

        public Range FindRangeThatContains(RangeType type, GridPos pos)
        {
            RangeFloor floor = GetFloor(pos.y);
            return floor == null ? null : floor.FindRange(type, pos.x);
        }

        // a range at pos that is fed from the utility network
        public Range FindConnectedRangeThatContains(RangeType type, GridPos pos)
        {
            Range range = FindRangeThatContains(type, pos);
            return (range != null && range.infraactive) ? range : null;
        }

        public void EnsureInARange(RangeType type, GridPos pos)
        {
            RangeFloor floor = GetFloor(pos.y);
            // A cell already in a range is left alone; otherwise a one-cell range is added and
            // merged by AddRange, e.g. [2..4) and [5..7) with x = 4 become [2..7) with the nodes
            // of both.
            if (floor == null || floor.FindRange(type, pos.x) != null)
                return;
            floor.AddRange(type, pos.y, pos.x, pos.x + 1);
        }

        public void RemoveFromARange(RangeType type, GridPos pos)
        {
            RangeFloor floor = GetFloor(pos.y);
            if (floor != null)
            {
                floor.RemoveCell(type, pos.x);
            }
        }

        public RangeConnector FindConnectorOrNull(RangeType type, GridPos pos, GridPos otherpos)
        {
            Range range = FindRangeThatContains(type, pos);
            // Only connectors attached to a node exactly at pos are searched, and the far end must
            // match otherpos exactly.
            RangeNode node = range == null ? null : range.FindNodeAt(pos);
            if (node == null)
                return null;

            for (int i = 0, n = node.connectors.Count; i < n; i++)
            {
                RangeNode other = node.connectors[i].GetOtherEndpointOrNull(node);
                if (other != null && other.pos == otherpos)
                    return node.connectors[i];
            }
            return null;
        }

        #region save/load

        public Hashtable Save()
        {
            var ranges = new ArrayList();
            var conns = new ArrayList();
            foreach (var floor in _floors)
            {
                for (int t = 0; t < (int)RangeType.TOTAL; t++)
                {
                    foreach (var range in floor.GetRangesUnsafe((RangeType)t))
                    {
                        // The range kind is written as its int value, which Load converts back.
                        ranges.Add(new Hashtable() {
                            { "type", t }, { "y", range.y }, { "left", range.left }, { "right", range.right },
                            { "active", range.infraactive },
                        });
                        foreach (var node in range.nodes)
                        {
                            foreach (var conn in node.connectors)
                            {
                                // each connector once, from its lower end
                                if (conn.lower != node)
                                    continue;
                                conns.Add(new Hashtable() {
                                    { "type", t }, { "eid", conn.eid },
                                    { "lx", conn.lower.pos.x }, { "ly", conn.lower.pos.y },
                                    { "ux", conn.upper.pos.x }, { "uy", conn.upper.pos.y },
                                });
                            }
                        }
                    }
                }
            }
            return new Hashtable() { { "ranges", ranges }, { "conns", conns } };
        }

        public void Load(Hashtable data)
        {
            // Clearing drops every range and its nodes before the saved ones are added, so a load
            // replaces rather than adds to the current state.
            _floors.ForEach(f => f.Clear());

            var ranges = data["ranges"] as ArrayList;
            if (ranges != null)
            {
                foreach (Hashtable def in ranges)
                {
                    var type = (RangeType)Convert.ToInt32(def["type"]);
                    RangeFloor floor = GetFloor(Convert.ToInt32(def["y"]));
                    if (floor == null)
                        continue;
                    // AddRange may merge this span with ranges already loaded on the floor;
                    // infraactive is assigned afterwards, so the result takes this entry's flag.
                    Range range = floor.AddRange(type, floor.y, Convert.ToInt32(def["left"]), Convert.ToInt32(def["right"]));
                    range.infraactive = Convert.ToBoolean(def["active"]);
                }
            }

            var conns = data["conns"] as ArrayList;
            if (conns != null)
            {
                foreach (Hashtable def in conns)
                {
                    var type = (RangeType)Convert.ToInt32(def["type"]);
                    var lower = new GridPos(Convert.ToInt32(def["lx"]), Convert.ToInt32(def["ly"]));
                    var upper = new GridPos(Convert.ToInt32(def["ux"]), Convert.ToInt32(def["uy"]));
                    // Connectors are resolved by position, so they must come after all ranges are
                    // in place; MakeConnection creates nodes at both positions.
                    Range ra = FindRangeThatContains(type, lower);
                    Range rb = FindRangeThatContains(type, upper);
                    if (ra == null || rb == null)
                    {
                        // A connector whose ends fall in no range of its kind is skipped with a
                        // warning, not failed.
                        Logger.Warning("Dropping saved connector without ranges at " + lower + "-" + upper);
                        continue;
                    }
                    ra.MakeConnection(lower, rb, upper, Convert.ToInt32(def["eid"]));
                }
            }
        }

        #endregion
    }
}
