// Per-axis helpers on vectors, called both as extensions and as statics.
using UnityEngine;

/// <summary>
/// Each helper builds a new vector from the given components, so the vectors passed in are left
/// unchanged.
/// </summary>
public static class VectorExtensionMethods
{
    /// <summary>
    /// Multiplies axis by axis, e.g. (2, 3, 4) with (1, 0.5, 2) gives (2, 1.5, 8).
    /// </summary>
    public static Vector3 MulEveryAxis(this Vector3 vector, Vector3 other)
    {
        return new Vector3(vector.x * other.x, vector.y * other.y, vector.z * other.z);
    }

    /// <summary>
    /// Divides each axis by the same axis of other; a zero axis in other gives infinity, or NaN
    /// when both are zero, by float division.
    /// </summary>
    public static Vector3 DiffEveryAxis(this Vector3 vector, Vector3 other)
    {
        return new Vector3(vector.x / other.x, vector.y / other.y, vector.z / other.z);
    }

    public static Vector3 WithX(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    public static Vector3 WithY(this Vector3 vector, float y)
    {
        return new Vector3(vector.x, y, vector.z);
    }

    public static Vector3 Add(this Vector3 vector, Vector3 other)
    {
        return vector + other;
    }

    /// <summary>
    /// The largest component, not the length: for (-5, 1, 2) it is 2.
    /// </summary>
    public static float BiggestAxis(this Vector3 vector)
    {
        return Mathf.Max(vector.x, Mathf.Max(vector.y, vector.z));
    }

    /// <summary>
    /// The smallest component: for (-5, 1, 2) it is -5.
    /// </summary>
    public static float SmallestAxis(this Vector3 vector)
    {
        return Mathf.Min(vector.x, Mathf.Min(vector.y, vector.z));
    }
}

public static class UnityMathExtensions
{
    public static float DistanceTo(this Vector3 from, Vector3 to)
    {
        return Vector3.Distance(from, to);
    }
}
