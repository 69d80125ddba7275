// The saved form of one polygon: its biome, edges, neighbour ids, centre and area; and, at run
// time, whether the player owns it and where it stands in the world.
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    [System.Serializable]
    public class SimplePolygon
    {
        public int id;
        public int biomeID;
        public List<SimpleEdge> edges = new List<SimpleEdge>();
        public List<int> neighours = new List<int>();
        public Vector2i centroid;
        // In texture pixels.
        public int area;

        public bool isOwned;
        public Vector3 realWorldPosition;

        public SimplePolygon()
            : base()
        {
        }

        public SimplePolygon(Polygon polygon, int id, Dictionary<Polygon, int> ids)
            : base()
        {
            this.id = id;
            biomeID = polygon.biomeID;
            centroid = polygon.position;

            foreach (Edge edge in polygon.edges)
            {
                edges.Add(new SimpleEdge(new SimpleCorner(edge.corner1), new SimpleCorner(edge.corner2)));
            }
            foreach (Polygon neighbour in polygon.neighbors)
            {
                neighours.Add(ids[neighbour]);
            }

            // The triangles from the centre to each edge: a cell is convex around its centre.
            float doubleArea = 0f;
            foreach (SimpleEdge edge in edges)
            {
                Vector2 a = edge.start.position.ToVec2() - centroid.ToVec2();
                Vector2 b = edge.end.position.ToVec2() - centroid.ToVec2();
                doubleArea += Mathf.Abs(a.x * b.y - a.y * b.x);
            }
            area = Mathf.RoundToInt(doubleArea / 2f);
        }

        public List<Vector2i> GetPoints()
        {
            List<Vector2i> points = new List<Vector2i>();
            foreach (SimpleEdge edge in edges)
            {
                foreach (Vector2i point in edge.GetPointsI())
                {
                    if (!points.Contains(point))
                    {
                        points.Add(point);
                    }
                }
            }

            return points;
        }
    }
}
