// Single coordinates of a transform's world position.
using UnityEngine;

public static class TransformPositionExtensions
{
    public static float GetPositionX(this Transform transform)
    {
        return transform.position.x;
    }

    public static float GetPositionZ(this Transform transform)
    {
        return transform.position.z;
    }
}
