// The border vertices of a chunk mesh, side by side.
using System.Collections.Generic;
using UnityEngine;

public class MeshEdges
{
    public List<Vector3> top = new List<Vector3>();
    public List<Vector3> left = new List<Vector3>();
    public List<Vector3> right = new List<Vector3>();
    public List<Vector3> bottom = new List<Vector3>();
}
