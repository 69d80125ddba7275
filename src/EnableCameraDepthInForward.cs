/*
 * Makes the attached camera render a depth texture at start, and leaves any depth mode that is
 * already set unchanged.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    private void Start()
    {
        Set();
    }

    private void Set()
    {
        if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
