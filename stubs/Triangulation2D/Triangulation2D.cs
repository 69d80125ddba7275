// Stand-in for the Triangulation2D library (namespace selmevio.Triangulation2DSystem): a polygon
// outline, its segments and triangles, and a triangulation built into a flat mesh.
// NetTopologySuite does the geometry: the convex hull of the points and the Delaunay triangulation
// of the hull's corners, which for a convex outline covers it exactly. Vertices closer than the
// threshold are merged; the angle bound is not refined further (a Delaunay triangulation already
// keeps the smallest angles as large as the corners allow). Utils2D and Vertex2D live in src.
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;
using UnityEngine;

namespace selmevio.Triangulation2DSystem {

    public class Segment2D {
        public Vertex2D a;
        public Vertex2D b;

        public Segment2D (Vertex2D a, Vertex2D b) {
            this.a = a;
            this.b = b;
        }
    }

    public class Triangle2D {
        public Segment2D s0;
        public Segment2D s1;
        public Segment2D s2;

        public Triangle2D (Segment2D s0, Segment2D s1, Segment2D s2) {
            this.s0 = s0;
            this.s1 = s1;
            this.s2 = s2;
        }
    }

    public class Polygon2D {
        List<Vertex2D> vertices;

        public Polygon2D (Vector2[] contour) {
            vertices = new List<Vertex2D>();
            foreach(var point in contour) {
                vertices.Add(new Vertex2D(point));
            }
        }

        public List<Vertex2D> Vertices {
            get { return vertices; }
        }

        public static Polygon2D ConvexHull (Vector2[] points) {
            var factory = new GeometryFactory();
            var coordinates = new Coordinate[points.Length];
            for(int i = 0; i < points.Length; i++) {
                coordinates[i] = new Coordinate(points[i].x, points[i].y);
            }
            var hull = new NetTopologySuite.Algorithm.ConvexHull(coordinates, factory).GetConvexHull();

            // A closed ring repeats its first point at the end: drop it.
            var hullCoordinates = hull.Coordinates;
            int count = hullCoordinates.Length;
            if(count > 1 && hullCoordinates[0].Equals2D(hullCoordinates[count - 1])) {
                count--;
            }
            var contour = new Vector2[count];
            for(int i = 0; i < count; i++) {
                contour[i] = new Vector2((float)hullCoordinates[i].X, (float)hullCoordinates[i].Y);
            }
            return new Polygon2D(contour);
        }
    }

    public class Triangulation2D {
        List<Vertex2D> vertices = new List<Vertex2D>();
        List<Triangle2D> triangles = new List<Triangle2D>();

        public Triangulation2D (Polygon2D polygon, float angle, float threshold) {
            var points = new List<Coordinate>();
            foreach(var vertex in polygon.Vertices) {
                points.Add(new Coordinate(vertex.Coordinate.x, vertex.Coordinate.y));
            }
            if(points.Count < 3) {
                return;
            }

            var builder = new DelaunayTriangulationBuilder();
            builder.SetSites(points);
            builder.Tolerance = threshold;
            var result = builder.GetTriangles(new GeometryFactory());

            var lookup = new Dictionary<Vector2, Vertex2D>();
            for(int i = 0; i < result.NumGeometries; i++) {
                var corners = result.GetGeometryN(i).Coordinates;
                var v0 = GetVertex(lookup, corners[0]);
                var v1 = GetVertex(lookup, corners[1]);
                var v2 = GetVertex(lookup, corners[2]);
                triangles.Add(new Triangle2D(new Segment2D(v0, v1), new Segment2D(v1, v2), new Segment2D(v2, v0)));
            }
        }

        Vertex2D GetVertex (Dictionary<Vector2, Vertex2D> lookup, Coordinate coordinate) {
            var point = new Vector2((float)coordinate.X, (float)coordinate.Y);
            Vertex2D vertex;
            if(!lookup.TryGetValue(point, out vertex)) {
                vertex = new Vertex2D(point);
                lookup[point] = vertex;
                vertices.Add(vertex);
            }
            vertex.Increment();
            return vertex;
        }

        // The mesh lies in the XZ plane (a point (x, y) becomes (x, 0, y)) and faces up.
        public Mesh BuildXZ () {
            var mesh = new Mesh();
            var meshVertices = new Vector3[vertices.Count];
            var uvs = new Vector2[vertices.Count];
            var indices = new Dictionary<Vertex2D, int>();
            for(int i = 0; i < vertices.Count; i++) {
                var coordinate = vertices[i].Coordinate;
                meshVertices[i] = new Vector3(coordinate.x, 0f, coordinate.y);
                uvs[i] = coordinate;
                indices[vertices[i]] = i;
            }

            var meshTriangles = new int[triangles.Count * 3];
            for(int i = 0; i < triangles.Count; i++) {
                var a = triangles[i].s0.a;
                var b = triangles[i].s1.a;
                var c = triangles[i].s2.a;
                // Clockwise seen from above, so the normal points up (+Y).
                if(Utils2D.LeftSide(a.Coordinate, b.Coordinate, c.Coordinate)) {
                    var t = b;
                    b = c;
                    c = t;
                }
                meshTriangles[i * 3] = indices[a];
                meshTriangles[i * 3 + 1] = indices[b];
                meshTriangles[i * 3 + 2] = indices[c];
            }

            mesh.vertices = meshVertices;
            mesh.uv = uvs;
            mesh.triangles = meshTriangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
