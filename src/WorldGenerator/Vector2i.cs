// An integer point of a sector: polygon centres, corners and texture pixels.
using UnityEngine;

namespace WorldGenerator
{
    /// <summary>
    /// A value type with its own equality, so it can key dictionaries and sets and be found by
    /// List.Contains, as in SimplePolygon.GetPoints.
    /// </summary>
    [System.Serializable]
    public struct Vector2i
    {
        public int x;
        public int y;

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 ToVec2()
        {
            return new Vector2(x, y);
        }

        /// <summary>
        /// Floor and Round differ on fractions: (2.5, -0.5) floors to (2, -1) but rounds to (2, 0),
        /// since RoundToInt sends halves to the even neighbour.
        /// </summary>
        public static Vector2i FloorVec2(Vector2 v)
        {
            return new Vector2i(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y));
        }

        public static Vector2i RoundVec2(Vector2 v)
        {
            return new Vector2i(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
        }

        public static Vector2i operator +(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x + b.x, a.y + b.y);
        }

        public static Vector2i operator -(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x - b.x, a.y - b.y);
        }

        /// <summary>
        /// Adds the same number to both axes.
        /// </summary>
        public static Vector2i operator +(Vector2i a, int b)
        {
            return new Vector2i(a.x + b, a.y + b);
        }

        /// <summary>
        /// Integer division truncates toward zero: (-3, 5) / 2 is (-1, 2).
        /// </summary>
        public static Vector2i operator /(Vector2i a, int b)
        {
            return new Vector2i(a.x / b, a.y / b);
        }

        public static bool operator ==(Vector2i a, Vector2i b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2i a, Vector2i b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Agrees with ==, so lookups in dictionaries and sets find the same points the operators
        /// call equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Vector2i other && this == other;
        }

        /// <summary>
        /// Equal points always get equal hashes, and Corner's hash reuses this one; the products
        /// can overflow, and they wrap because C# arithmetic is unchecked by default.
        /// </summary>
        public override int GetHashCode()
        {
            return x * 73856093 ^ y * 19349663;
        }
    }
}
