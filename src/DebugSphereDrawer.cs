/*
 * Collects spheres through DrawSphere and draws every stored one as a gizmo on each OnDrawGizmos
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugSphereDrawer : MonoBehaviourSingleton<DebugSphereDrawer>
{
    /// <summary>
    /// Nothing here removes entries, so each added sphere keeps being drawn.
    /// </summary>
    public List<DebugSphere> debugSpheres = new List<DebugSphere>();

    public void DrawSphere(Vector3 pos, Color color, float size)
    {
        debugSpheres.Add(new DebugSphere(pos, color, size));
    }

    private void OnDrawGizmos()
    {
        foreach (var sphere in debugSpheres)
        {
            Gizmos.color = sphere.color;
            Gizmos.DrawSphere(sphere.pos, sphere.size);
        }
    }
}
