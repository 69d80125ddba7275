// Stand-in for the Voronoi2 library's GraphEdge: one edge of the diagram from (x1, y1) to (x2, y2),
// between the input sites site1 and site2 (their indices in the input arrays).
namespace Voronoi2
{
    public class GraphEdge
    {
        public float x1;
        public float y1;
        public float x2;
        public float y2;
        public int site1;
        public int site2;
    }
}
