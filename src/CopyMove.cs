/*
 * Moves this object by the item's displacement since Start times ratio; with 0.01, 100 units
 * become 1.
 */
using UnityEngine;
public class CopyMove : MonoBehaviour
{
    Vector3 pos;
    Vector3 otherPos;

    public Transform item;
    public float ratio = 0.01f;
    void Start()
    {
        pos = transform.position;
        otherPos = item.position;

    }

    void LateUpdate()
    {
        transform.position = pos + (item.position - otherPos) * ratio;
    }
}
