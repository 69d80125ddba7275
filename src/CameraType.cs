// The player's camera views, and how far and where the third-person camera sits from its target.
using System;
using UnityEngine;

public enum CameraType
{
    FirstPerson,
    ThirdPerson,
    Isometric
}

[Serializable]
public class CameraConfiguration
{
    public float distance = 3f;
    public float distanceMin = 1f;
    public float distanceMax = 3f;
    public Vector3 offset = new Vector3(0, 2, 0);

    public static CameraConfiguration DefaultPlayerCameraConfig()
    {
        return new CameraConfiguration();
    }
}
