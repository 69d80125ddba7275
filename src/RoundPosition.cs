using UnityEngine;

/// <summary>
/// Rounds objects position to nearest position.
/// This can help to remove ugly jaggies with pixel perfect art.
/// </summary>
public class RoundPosition : MonoBehaviour
{
    public float keepedY = 0f;
    public float rounding = 1f;

    private void LateUpdate()
    {
        transform.position = new Vector3(RoundToNearest(transform.position.x, rounding), transform.position.y, RoundToNearest(transform.position.z, rounding));
        Vector3 euler = transform.rotation.eulerAngles;
        transform.rotation = Quaternion.Euler(euler.WithY(keepedY));
    }

    /// <summary>
    /// Rounds position.
    /// </summary>
    /// <param name="value">Value to round.</param>
    /// <param name="roundTo">Rounding step.</param>
    public static float RoundToNearest(float value, float roundTo)
    {
        return Mathf.Round(value / roundTo) * roundTo;
    }
}
