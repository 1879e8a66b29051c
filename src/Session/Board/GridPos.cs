/*
 * A whole-cell position on the board grid: x is the column, y the floor (0 is street level,
 * negative floors are basements). Plain public fields so the serializer can read and write it.
 */
using System;
using Game.Session.Entities;

namespace Game.Session.Board
{
    /// <summary>
    /// A value type: Add and the operators return new positions and never change this one.
    /// </summary>
    public struct GridPos : IEquatable<GridPos>
    {
        public int x;
        public int y;

        public GridPos(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// An offset of (0,1) is the floor above, and (0,-1) is the floor below.
        /// </summary>
        public GridPos Add(int dx, int dy)
        {
            return new GridPos(x + dx, y + dy);
        }

        public GridPos Add(GridPos other)
        {
            return new GridPos(x + other.x, y + other.y);
        }

        /// <summary>
        /// Adding a fractional position gives a GridPosF, for positions between cell corners.
        /// </summary>
        public GridPosF Add(GridPosF other)
        {
            return new GridPosF(x + other.x, y + other.y);
        }

        public GridPosF Add(float dx, float dy)
        {
            return new GridPosF(x + dx, y + dy);
        }

        /// <summary>
        /// Straight-line distance in cells: from (0,0) to (3,4) it is 5.
        /// </summary>
        public float DistanceTo(GridPos other)
        {
            float dx = other.x - x;
            float dy = other.y - y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        public static GridPos operator +(GridPos a, GridPos b) { return new GridPos(a.x + b.x, a.y + b.y); }
        public static GridPos operator -(GridPos a, GridPos b) { return new GridPos(a.x - b.x, a.y - b.y); }
        /// <summary>
        /// Positions are equal when both the column and the floor match.
        /// </summary>
        public static bool operator ==(GridPos a, GridPos b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(GridPos a, GridPos b) { return a.x != b.x || a.y != b.y; }

        public bool Equals(GridPos other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is GridPos && Equals((GridPos)obj);
        }

        public override int GetHashCode()
        {
            // Example: (1,2) hashes to 397 ^ 2 = 399.
            return (x * 397) ^ y;
        }

        public override string ToString()
        {
            // Example: column 3 on floor -1 prints as "(3,-1)".
            return "(" + x + "," + y + ")";
        }
    }
}
