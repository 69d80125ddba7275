/*
 * Follows a target like a camera. Each frame it eases toward a point height above and distance
 * behind, or ahead of, the target in the target's local space, then turns to face it using the
 * target's up.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{

    public Transform target;
    public float distance = 3.0f;
    public float height = 3.0f;
    public float damping = 5.0f;
    public bool smoothRotation = true;
    public bool followBehind = true;
    public float rotationDamping = 10.0f;

    void Update()
    {
        Vector3 wantedPosition;
        if (followBehind)
            wantedPosition = target.TransformPoint(0, height, - distance);
        else
            wantedPosition = target.TransformPoint(0, height, distance);


        // The factor is deltaTime times damping: a damping of 5 at 60 fps moves about 8% of the
        // remaining gap, so the object trails rather than snaps.
        transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * damping);

        if (smoothRotation)
        {
            Quaternion wantedRotation = Quaternion.LookRotation(target.position - transform.position, target.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
        }
        else
        {
            transform.LookAt(target, target.up);
        }
    }
}
