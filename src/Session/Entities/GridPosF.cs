/*
 * A position on the board grid in fractional cells (x column, y floor), used for things that sit
 * between cell corners: peeps, footprint centers, tutorial arrows.
 */
using System;
using Game.Session.Board;

namespace Game.Session.Entities
{
    public struct GridPosF : IEquatable<GridPosF>
    {
        public float x;
        public float y;

        public GridPosF(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public GridPosF Add(float dx, float dy)
        {
            return new GridPosF(x + dx, y + dy);
        }

        public GridPosF Add(GridPos other)
        {
            return new GridPosF(x + other.x, y + other.y);
        }

        public GridPosF Add(GridPosF other)
        {
            return new GridPosF(x + other.x, y + other.y);
        }

        public WorldPos ToWorldPos()
        {
            return new WorldPos(x * Grid.CELLSIZE.x, y * Grid.CELLSIZE.y);
        }

        // whole cells widen to fractional ones; the other way drops the fraction (toward the lower cell)
        public static implicit operator GridPosF(GridPos pos)
        {
            return new GridPosF(pos.x, pos.y);
        }

        public static explicit operator GridPos(GridPosF pos)
        {
            return new GridPos((int)Math.Floor(pos.x), (int)Math.Floor(pos.y));
        }

        public bool Equals(GridPosF other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is GridPosF && Equals((GridPosF)obj);
        }

        public override int GetHashCode()
        {
            return (x.GetHashCode() * 397) ^ y.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + x + "," + y + ")";
        }
    }
}
