/*
 * Copies the followed object's Euler angles on the allowed axes and keeps its own on the rest. The
 * copy happens at once in Update, or eased in LateUpdate when useDamping is set.
 */
using UnityEngine;

public class RotationFollower : MonoBehaviour
{
    public bool allowX = false;
    public bool allowY = false;
    public bool allowZ = false;

    public GameObject followedObject;

    Quaternion lastRot;
    float damping = 5;
    public bool useDamping = true;

    void Awake()
    {
        lastRot = transform.rotation;
    }
    void Update()
    {
        if (!useDamping)
        transform.rotation = Quaternion.Euler(GetCurrentRot());
    }

    void LateUpdate()
    {
        if (useDamping)
        {
            // lastRot holds the previous output so easing continues from it; at 60 fps t is about
            // 0.083, closing roughly 8% of the gap per frame.
            transform.rotation = Quaternion.Lerp(lastRot, Quaternion.Euler(GetCurrentRot()), Time.deltaTime * damping);
            lastRot = transform.rotation;
        }
    }

    public void OverrideFollowedRotation(Vector3 rot)
    {
        // Setting lastRot as well makes the change show at once instead of being eased.
        lastRot = Quaternion.Euler(rot);
        followedObject.transform.eulerAngles = rot;
    }

    Vector3 GetCurrentRot()
    {
        Vector3 objEuler = followedObject.transform.eulerAngles;
        return new Vector3(allowX ? objEuler.x : transform.eulerAngles.x, allowY ? objEuler.y : transform.eulerAngles.y, allowZ ? objEuler.z : transform.eulerAngles.z);
    }

}
