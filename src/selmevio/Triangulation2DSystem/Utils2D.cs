/*
 * Static 2D geometry helpers for polygon work: thinning an outline so kept points lie more than a
 * threshold apart, testing whether two segments cross, point-in-polygon by ray crossing, which
 * side of a directed line a point lies on, and equality tests for vertices, segments and
 * triangles. Equality compares coordinates only. Segment equality is built from vertex equality,
 * and triangle equality from segment equality, and neither depends on order. Vertex2D pairs a
 * fixed coordinate with a reference counter that callers raise and lower.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace selmevio.Triangulation2DSystem {

    public class Utils2D {
        /// <summary>
        /// Index i marks the last kept point while j scans ahead. Point i is added only once some
        /// later point j lies more than threshold away, and then i jumps to j. The final kept
        /// candidate is never added here. Example with threshold 1 and points
        /// (0,0),(0.5,0),(2,0),(4,0): it adds (0,0) and (2,0), skips (4,0), and the closing step
        /// below then appends (1,0).
        /// </summary>
        public static List<Vector2> Constrain (List<Vector2> points, float threshold = 1f) {
            var curr = new List<Vector2>();
            var size = points.Count;
            for(int i = 0, j = 1; i < size && j < size; j++) {
                var a = points[i];
                var b = points[j]; 
                if(Vector2.Distance(a, b) > threshold) {
                    curr.Add(a);
                    i = j;
                }
            }

            // If no point was kept, because input is empty or all points lie within threshold,
            // curr is empty and Last() throws InvalidOperationException. Otherwise the midpoint of
            // the last and first kept points is appended when they lie more than threshold apart.
            var lv = curr.Last();
            var fv = curr.First();
            if(Vector2.Distance(lv, fv) > threshold) {
                curr.Add((lv + fv) * 0.5f);
            }
            return curr;
        }

        public static bool Intersect (Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {
            Vector2 v1 = p1 - p0;
            Vector2 v2 = p3 - p2;
            // t is the parameter along p0→p1 and s the parameter along p2→p3, and the shared
            // denominator is the cross product of the two directions. Parallel segments divide by
            // zero and give infinity or NaN, so the range checks fail and the result is false.
            // Touching at an endpoint counts as crossing.
            float s = (-v1.y * (p0.x - p2.x) + v1.x * (p0.y - p2.y)) / (-v2.x * v1.y + v1.x * v2.y);
            float t = (v2.x * (p0.y - p2.y) - v2.y * (p0.x - p2.x)) / (-v2.x * v1.y + v1.x * v2.y);
            return (s >= 0) && (s <= 1) && (t >= 0) && (t <= 1);
        }
        
        /// <summary>
        /// Even-odd ray test. Each edge whose endpoints straddle p.y and cross to the right of p
        /// flips flag. A point equal to a vertex returns true at once. An empty list returns false.
        /// The straddle check guarantees the y difference in the division is never zero.
        /// </summary>
        public static bool Contains (Vector2 p, List<Vertex2D> vertices) {
            // CGAlgorithms#pnpoly
            var size = vertices.Count;
            var flag = false;
            for(int i = 0, j = size - 1; i < size; j = i++) {
                if(vertices[i].Coordinate == p) return true;
                var pi = vertices[i].Coordinate;
                if((pi.y > p.y) != (vertices[j].Coordinate.y > p.y)) {
                    if(p.x < (vertices[j].Coordinate.x - vertices[i].Coordinate.x) * (p.y - vertices[i].Coordinate.y) / (vertices[j].Coordinate.y - vertices[i].Coordinate.y) + vertices[i].Coordinate.x) {
                        flag = !flag;
                    }
                }
            }
            return flag;
        }

        public static bool LeftSide (Vector2 from, Vector2 to, Vector2 p) {
            // This is the z of the cross product (to−from)×(p−from). For example, from (0,0) to
            // (1,0) with p (0,1) gives 1, so the result is true. A collinear point gives 0, so the
            // result is false.
            var v = (to.x - from.x) * (p.y - from.y) - (to.y - from.y) * (p.x - from.x);
            return v > 0f;
        }

        public static bool CheckEqual (Vertex2D v0, Vertex2D v1) {
            return (v0.Coordinate == v1.Coordinate);
        }

        /// <summary>
        /// Segments match in either direction, so a→b equals b→a.
        /// </summary>
        public static bool CheckEqual (Segment2D s0, Segment2D s1) {
            return CheckEqual(s0.a, s1.a) && CheckEqual(s0.b, s1.b) || CheckEqual(s0.a, s1.b) && CheckEqual(s0.b, s1.a);
        }

        public static bool CheckEqual (Triangle2D t0, Triangle2D t1) {
            // All six pairings of sides are tried, so triangles match whatever order their sides
            // are stored in.
            return CheckEqual(t0.s0, t1.s0) && CheckEqual(t0.s1, t1.s1) && CheckEqual(t0.s2, t1.s2) ||
                CheckEqual(t0.s0, t1.s0) && CheckEqual(t0.s1, t1.s2) && CheckEqual(t0.s2, t1.s1) ||
                CheckEqual(t0.s0, t1.s1) && CheckEqual(t0.s1, t1.s0) && CheckEqual(t0.s2, t1.s2) ||
                CheckEqual(t0.s0, t1.s1) && CheckEqual(t0.s1, t1.s2) && CheckEqual(t0.s2, t1.s0) ||
                CheckEqual(t0.s0, t1.s2) && CheckEqual(t0.s1, t1.s0) && CheckEqual(t0.s2, t1.s1) ||
                CheckEqual(t0.s0, t1.s2) && CheckEqual(t0.s1, t1.s1) && CheckEqual(t0.s2, t1.s0);
        }
    }

    /// <summary>
    /// The reference count starts at 0. Increment and Decrement return the new count, and nothing
    /// keeps it from going negative.
    /// </summary>
    public class Vertex2D {
        Vector2 coordinate;
        int reference;

        public Vertex2D (Vector2 coord) {
            this.coordinate = coord;
        }

        public int ReferenceCount {
            get { return reference; }
        }

        public Vector2 Coordinate {
            get { return coordinate; }
        }

        public int Increment () {
            return ++reference;
        }

        public int Decrement () {
            return --reference;
        }
    }

}
