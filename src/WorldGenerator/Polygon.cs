// One Voronoi cell of a sector around its centre point.
using System.Collections.Generic;

namespace WorldGenerator
{
    public class Polygon
    {
        public Vector2i position;
        public bool land;
        // 0 until a biome is assigned; otherwise a PixelColorsProvider ID.
        public int biomeID;

        public List<Polygon> neighbors = new List<Polygon>();
        public List<Edge> edges = new List<Edge>();
        // Every edge adds both of its corners, so a set keeps each corner once.
        public HashSet<Corner> corners = new HashSet<Corner>();
    }
}
