/*
 * Orbits the camera around lookTarget: touch drags turn the yaw x and pitch y, pitch is clamped,
 * and the camera sits distance behind the target plus a world offset. Each AtUpdate also eases
 * distance, shrinking it while the line from target to camera is blocked and growing it toward
 * distanceMax otherwise; rotationTarget gets the yaw alone.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitImproved : CameraInput
{

    public Transform lookTarget;
    public Transform rotationTarget;
    public float distance = 3.0f;

    //configurations
    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;
    public Vector3 offset = new Vector3(0, 2, 0);

    //limits
    public float xMinLimit = -20f;
    /// <summary>
    /// Despite the x in their names, these limits clamp pitch y.
    /// </summary>
    public float xMaxLimit = 80f;
    public float distanceMin = 1f;
    public float distanceMax = 3f;

    private Rigidbody targetRigidbody;
    private float x = 0.0f;
    private float y = 0.0f;

    private bool active = true;

    // Use this for initialization
    void Start()
    {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

        // Make the rigid body not change rotation
        targetRigidbody = GetComponent<Rigidbody>();

        if (targetRigidbody != null)
        {
            targetRigidbody.freezeRotation = true;
        }
    }

    public override void SetActive(bool active)
    {
        this.active = active;
    }

    public void SetMiddleOrSetRot(Vector3? rot = null)
    {
        if (rot.HasValue)
        {
            transform.rotation = Quaternion.Euler(rot.Value);
        }
        else
        {
            // With the defaults the middle pitch is (80 + -20) / 2 = 30. AtUpdate rebuilds
            // transform.rotation from x and y, which this does not change, so this rotation lasts
            // only until the next AtUpdate while lookTarget is set.
            transform.rotation = Quaternion.Euler((xMaxLimit + xMinLimit) / 2, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
        }
    }

    public void SetYRot(float yRot)
    {
        x = yRot;
    }

    public override void AtUpdate(PlayerMovement.MovementInput info)
    {
        if (lookTarget)
        {
            if (cameraButton.pressed && active)
            {
                var touchdiff = GetTouchDiff();
                // Yaw is also scaled by the current distance, so the same drag turns a larger
                // angle when the camera is further out.
                x -= touchdiff.x * xSpeed * distance;
                y += touchdiff.y * ySpeed;
            }

            y = ClampAngle(y, xMinLimit, xMaxLimit);

            Quaternion rotation = Quaternion.Euler(y, x, 0);

            rotationTarget.eulerAngles = new Vector3(0, rotation.eulerAngles.y, 0);

            RaycastHit hit;
            float dif = 0;

            if (Physics.Linecast(lookTarget.position, transform.position, out hit))
            {
                // This Lerp reduces to 0.05 times hit.distance: distance 3 with a hit at 2 shrinks
                // to 2.9 this frame.
                dif = distance - Mathf.Lerp(distance - hit.distance, distance, 0.95f);
            }
            else
            {
                // Otherwise distance grows by 5% of the gap to distanceMax, so 2 with a maximum of
                // 3 becomes 2.05, unless something lies within 3 units behind the camera.
                dif = distance - Mathf.Lerp(distance, distanceMax, 0.05f);

                if (Physics.Raycast(transform.position, transform.forward * -1, 3))
                {
                    dif = 0;
                }
            }

            distance -= dif;
            distance = Mathf.Clamp(distance, distanceMin, distanceMax);

            var negDistance = new Vector3(0.0f, 0.0f, -distance);

            var position = rotation * negDistance + lookTarget.position;

            transform.rotation = rotation;
            transform.position = position + offset;
        }
    }

    public override void AtLateUpdate(PlayerMovement.MovementInput info)
    {

    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Works on angles folded into 0..360 and returns them in that range: with limits -20 and
        // 80, 100 becomes 80, and 300, meaning -60, becomes 340, meaning -20.
        angle = Mathf.Repeat(angle, 360);
        min = Mathf.Repeat(min, 360);
        max = Mathf.Repeat(max, 360);
        bool inverse = false;
        var tmin = min;
        var tangle = angle;

        if (min > 180)
        { inverse = !inverse; tmin -= 180; }
        if (angle > 180)
        { inverse = !inverse; tangle -= 180; }

        var result = !inverse ? tangle > tmin : tangle < tmin;
        if (!result)
            angle = min;

        inverse = false;
        tangle = angle;
        var tmax = max;
        if (angle > 180)
        { inverse = !inverse; tangle -= 180; }
        if (max > 180)
        { inverse = !inverse; tmax -= 180; }

        result = !inverse ? tangle < tmax : tangle > tmax;
        if (!result)
            angle = max;
        return angle;
    }
}
