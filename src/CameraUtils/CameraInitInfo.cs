// What a camera view starts from: the rotation to turn back to.
using UnityEngine;

namespace CameraUtils
{
    public class CameraInitInfo
    {
        public Quaternion savedRot = Quaternion.identity;
    }
}
