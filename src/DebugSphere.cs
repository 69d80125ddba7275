/*
 * Plain record of a gizmo sphere's centre, color and radius; the short constructor uses red with
 * radius 1.
 */
using UnityEngine;
public class DebugSphere
{
    public Vector3 pos;
    public Color color;
    public float size;

    public DebugSphere(Vector3 pos, Color color, float size)
    {
        this.pos = pos;
        this.color = color;
        this.size = size;
    }

    public DebugSphere(Vector3 pos)
    {
        this.pos = pos;
        this.color = Color.red;
        this.size = 1;
    }
}
