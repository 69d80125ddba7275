/*
 * Draws five fixed line shapes on Start, each a LinePolygon mesh of width 0.5 using the assigned
 * material. The first shape closes by repeating its start point, and the others stay open.
 */
using UnityEngine;

public class LinePolygonRenderer : MonoBehaviour {
    public Material Mateiral;

    void Start() {
        CreateLine(new Vector2[]{
            new Vector2(-8,0),
            new Vector2(0,-5),
            new Vector2(8,0),
            new Vector2(0,5),
            new Vector2(-8,0),
        });

        CreateLine(new Vector2[]{
            new Vector2(-10,5),
            new Vector2(-10,15),
        });
        CreateLine(new Vector2[]{
            new Vector2(10,5),
            new Vector2(10,15),
        });

        CreateLine(new Vector2[]{
            new Vector2(20,-5),
            new Vector2(25,5),
            new Vector2(20,15),
        });

        CreateLine(new Vector2[]{
            new Vector2(-20,-5),
            new Vector2(-25,5),
            new Vector2(-20,15),
        });

    }

    /// <summary>
    /// Each line is a new root object, not a child of this one, so moving this object does not move
    /// the lines.
    /// </summary>
    void CreateLine(Vector2[] points) {
        GameObject line = new GameObject("PolygonLine");
        MeshFilter meshFilter = line.AddComponent<MeshFilter>();
        MeshRenderer renderer = line.AddComponent<MeshRenderer>();
        meshFilter.sharedMesh = LinePolygon.CreateMesh(points, 0.5f);
        renderer.material = Mateiral;
    }
}
