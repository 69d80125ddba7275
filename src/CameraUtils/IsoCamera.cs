// The isometric view: the camera looks down at pitch degrees onto a target from a distance, turned
// by the yaw it started with.
using UnityEngine;

namespace CameraUtils
{
    public class IsoCamera
    {
        public class IsoCameraInfo : CameraInitInfo
        {
            public GameObject target;
            public float distance;

            public IsoCameraInfo(GameObject target, float distance)
            {
                this.target = target;
                this.distance = distance;
            }
        }

        public float pitch = 45f;
        public float yaw;
        private IsoCameraInfo info;

        public IsoCamera(IsoCameraInfo info, float yaw)
        {
            this.info = info;
            this.yaw = yaw;
        }

        public void Place(Transform cameraTransform)
        {
            if (info.target == null)
            {
                return;
            }
            Quaternion rotation = Quaternion.Euler(pitch, yaw, 0);
            cameraTransform.rotation = rotation;
            cameraTransform.position = info.target.transform.position - rotation * Vector3.forward * info.distance;
        }
    }
}
