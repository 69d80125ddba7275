// The player's camera: in first and third person the orbit camera (a CameraInput) turns around the
// player with the view's distance and offset; in the isometric view it looks down onto a target.
using UnityEngine;

namespace CameraUtils
{
    public class PlayerCameraController
    {
        public const float defaultIsoDistance = 20f;

        private CameraInput cameraInput;
        private Transform cameraTransform;
        private Transform player;
        private CameraType cameraType = CameraType.ThirdPerson;
        private IsoCamera isoCamera;

        public PlayerCameraController(CameraInput cameraInput, Transform cameraTransform, Transform player)
        {
            this.cameraInput = cameraInput;
            this.cameraTransform = cameraTransform;
            this.player = player;
        }

        public void SetType(CameraType type, CameraInitInfo info, CameraConfiguration config)
        {
            cameraType = type;
            if (type == CameraType.Isometric)
            {
                IsoCamera.IsoCameraInfo isoInfo = info as IsoCamera.IsoCameraInfo;
                if (isoInfo == null)
                {
                    isoInfo = new IsoCamera.IsoCameraInfo(player.gameObject, defaultIsoDistance);
                }
                isoCamera = new IsoCamera(isoInfo, cameraTransform.eulerAngles.y);
                cameraInput.SetActive(false);
                return;
            }
            isoCamera = null;
            cameraInput.SetActive(true);
            ApplyConfig(config);
            if (info != null)
            {
                SetYRot(info.savedRot.eulerAngles.y);
            }
        }

        public void ApplyConfig(CameraConfiguration config)
        {
            MouseOrbitImproved orbit = cameraInput as MouseOrbitImproved;
            if (orbit == null || config == null || cameraType == CameraType.Isometric)
            {
                return;
            }
            orbit.distance = config.distance;
            orbit.distanceMin = config.distanceMin;
            orbit.distanceMax = config.distanceMax;
            orbit.offset = config.offset;
        }

        public void AtUpdate(PlayerMovement.MovementInput info)
        {
            if (isoCamera != null)
            {
                isoCamera.Place(cameraTransform);
                return;
            }
            // The rotate button comes with the HUD; until it is given the orbit waits. A button
            // destroyed with its HUD still reads as not pressed.
            if (!ReferenceEquals(cameraInput.cameraButton, null))
            {
                cameraInput.AtUpdate(info);
            }
        }

        public void AtLateUpdate(PlayerMovement.MovementInput info)
        {
            if (isoCamera == null && !ReferenceEquals(cameraInput.cameraButton, null))
            {
                cameraInput.AtLateUpdate(info);
            }
        }

        // Turns the view to face along the given yaw.
        public void SetYRot(float yRot)
        {
            if (isoCamera != null)
            {
                isoCamera.yaw = yRot;
            }
            MouseOrbitImproved orbit = cameraInput as MouseOrbitImproved;
            if (orbit != null)
            {
                orbit.SetYRot(yRot);
            }
        }

        // Turns the view so that the player looks toward the target.
        public void SetTarget(GameObject target)
        {
            Vector3 direction = target.transform.position - player.position;
            direction.y = 0;
            if (direction.sqrMagnitude > 0f)
            {
                SetYRot(Quaternion.LookRotation(direction).eulerAngles.y);
            }
        }
    }
}
