/*
 * A position in world units (the scene's x/y plane); one grid cell is Grid.CELLSIZE world units.
 * Converts freely to and from the engine's vectors.
 */
using UnityEngine;

namespace Game.Session.Board
{
    public struct WorldPos
    {
        public float x;
        public float y;

        public WorldPos(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public WorldPos Add(WorldPos other)
        {
            return new WorldPos(x + other.x, y + other.y);
        }

        public static implicit operator Vector2(WorldPos pos) { return new Vector2(pos.x, pos.y); }
        public static implicit operator Vector3(WorldPos pos) { return new Vector3(pos.x, pos.y, 0f); }
        public static explicit operator WorldPos(Vector2 v) { return new WorldPos(v.x, v.y); }
        public static implicit operator WorldPos(Vector3 v) { return new WorldPos(v.x, v.y); }

        public override string ToString()
        {
            return "(" + x + "," + y + ")";
        }
    }
}
