/*
 * Builds a flat filled mesh for one region. The polygon's integer points become 2D vertices, their
 * convex hull is triangulated, and the result goes on a new District object. That object has a
 * renderer but no material or parent, so the caller assigns both.
 */
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;
using selmevio.Triangulation2DSystem;

public class PolygonCreator {

    public static GameObject CreatePolygonMesh(SimplePolygon polygon) {

        List<Vector2i> points = polygon.GetPoints();

        Vector2[] vertices2D = new Vector2[points.Count];
        Vector3[] vertices3D = new Vector3[points.Count];
        int i = 0;
        foreach (var point in points) {
            vertices2D[i] = point.ToVec2();
            vertices3D[i] = new Vector3(vertices2D[i].x, 0, vertices2D[i].y);
            i++;
        }
        GameObject district = new GameObject("District");
        district.AddComponent<MeshRenderer>();
        var filter = district.AddComponent<MeshFilter>();

        var poly = selmevio.Triangulation2DSystem.Polygon2D.ConvexHull(vertices2D);
        Triangulation2D triangulation = new Triangulation2D(poly, 20, 0.1f);
        filter.mesh = triangulation.BuildXZ();

        return district;
    }
}
