/*
 * Copies item's world rotation onto this object every late update.
 */
using UnityEngine;
public class CopyRotation : MonoBehaviour
{
    public Transform item;
    void Start()
    {

    }

    void LateUpdate()
    {
        transform.rotation = item.rotation;
    }
}
