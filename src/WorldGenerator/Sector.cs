// A generated island: the Voronoi polygons with their corners and edges, and the lakes found in it.
using System.Collections.Generic;

namespace WorldGenerator
{
    public class Sector
    {
        public float normalizedWaterHeight;

        public Polygon[] polygons;
        public Edge[] edges;
        public Corner[] corners;

        public List<Lake> lakes = new List<Lake>();

        public Edge LookupEdgeFromCorner(Corner corner1, Corner corner2)
        {
            foreach (Edge edge in corner1.edges)
            {
                if (edge.corner1 == corner2 || edge.corner2 == corner2)
                {
                    return edge;
                }
            }

            return null;
        }
    }
}
