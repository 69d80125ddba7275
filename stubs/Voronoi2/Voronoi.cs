// Stand-in for the Voronoi2 library's Voronoi: NetTopologySuite builds the diagram; this hands its
// edges back as the library's GraphEdges, clipped to the box, between sites at least minDist apart.
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;

namespace Voronoi2
{
    public class Voronoi
    {
        readonly double minDistanceBetweenSites;

        public Voronoi(float minDistanceBetweenSites)
        {
            this.minDistanceBetweenSites = minDistanceBetweenSites;
        }

        public List<GraphEdge> generateVoronoi(float[] xValuesIn, float[] yValuesIn, float minX, float maxX, float minY, float maxY)
        {
            // A site given twice is one site: the first index names it.
            Dictionary<Coordinate, int> sites = new Dictionary<Coordinate, int>();
            for (int i = 0; i < xValuesIn.Length; i++)
            {
                sites.TryAdd(new Coordinate(xValuesIn[i], yValuesIn[i]), i);
            }

            VoronoiDiagramBuilder builder = new VoronoiDiagramBuilder();
            builder.SetSites(new List<Coordinate>(sites.Keys));
            var cells = builder.GetSubdivision().GetVoronoiCellPolygons(GeometryFactory.Default);

            // Neighbouring cells share the same vertex coordinates, so a side seen in a second cell
            // is the edge between the two sites.
            Dictionary<(Coordinate, Coordinate), int> sides = new Dictionary<(Coordinate, Coordinate), int>();
            List<GraphEdge> edges = new List<GraphEdge>();

            foreach (Geometry cell in cells)
            {
                int site = sites[(Coordinate)cell.UserData];
                Coordinate[] ring = cell.Coordinates;

                for (int k = 0; k < ring.Length - 1; k++)
                {
                    Coordinate a = ring[k];
                    Coordinate b = ring[k + 1];
                    if (a.Equals2D(b))
                    {
                        continue;
                    }

                    var side = a.CompareTo(b) < 0 ? (a, b) : (b, a);
                    int other;
                    if (!sides.TryGetValue(side, out other))
                    {
                        sides.Add(side, site);
                        continue;
                    }

                    double dx = xValuesIn[other] - xValuesIn[site];
                    double dy = yValuesIn[other] - yValuesIn[site];
                    if (dx * dx + dy * dy < minDistanceBetweenSites * minDistanceBetweenSites)
                    {
                        continue;
                    }

                    double x1 = a.X, y1 = a.Y, x2 = b.X, y2 = b.Y;
                    if (ClipRange(ref x1, ref y1, ref x2, ref y2, minX, maxX) && ClipRange(ref y1, ref x1, ref y2, ref x2, minY, maxY))
                    {
                        edges.Add(new GraphEdge { x1 = (float)x1, y1 = (float)y1, x2 = (float)x2, y2 = (float)y2, site1 = other, site2 = site });
                    }
                }
            }

            return edges;
        }

        // Keeps the part of the segment with lo <= u <= hi; v follows along the line.
        static bool ClipRange(ref double au, ref double av, ref double bu, ref double bv, double lo, double hi)
        {
            if (au > bu)
            {
                (au, bu) = (bu, au);
                (av, bv) = (bv, av);
            }
            if (bu < lo || au > hi)
            {
                return false;
            }
            if (au < lo)
            {
                av += (bv - av) * (lo - au) / (bu - au);
                au = lo;
            }
            if (bu > hi)
            {
                bv = av + (bv - av) * (hi - au) / (bu - au);
                bu = hi;
            }
            return true;
        }
    }
}
