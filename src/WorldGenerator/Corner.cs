// A vertex of the Voronoi diagram, shared by the polygons that touch it.
using System.Collections.Generic;

namespace WorldGenerator
{
    public enum CornerType
    {
        LAND,
        OCEAN,
        LAKE,
        BEACH,
        RIVER
    }

    public class Corner
    {
        public Vector2i position;
        public bool border;
        public CornerType type;
        public float elevation;
        public float moisture;
        public Corner downslope;

        public List<Corner> neighbors = new List<Corner>();
        public List<Edge> edges = new List<Edge>();
        public HashSet<Polygon> touchingPolygons = new HashSet<Polygon>();

        // Polygons keep their corners in a set: a hash from the position makes its order, and
        // so the sums over it, the same on every run.
        public override int GetHashCode()
        {
            return position.GetHashCode();
        }
    }
}
