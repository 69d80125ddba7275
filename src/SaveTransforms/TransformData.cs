// A saved pose: position, rotation and scale.
using UnityEngine;

public class TransformData
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
}
