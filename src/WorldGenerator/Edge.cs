// A Voronoi edge between two corners, bordering two polygons.
namespace WorldGenerator
{
    public enum EdgeType
    {
        LAND,
        BEACH,
        OCEAN,
        RIVER
    }

    public class Edge
    {
        public Polygon polygon1;
        public Polygon polygon2;
        public Corner corner1;
        public Corner corner2;
        public EdgeType type;
    }
}
