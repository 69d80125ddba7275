/*
 * Holds a target position and yaw in degrees, and moves and turns a game object onto them,
 * replacing its whole rotation.
 */
using Common;
using Common.Managers;
using UnityEngine;

public struct TeleportInfo
{
    public Vector3 position;
    public float yRot;

    public TeleportInfo(Vector3 position, float yRot)
    {
        this.position = position;
        this.yRot = yRot;
    }

    public void ApplyOnGameObject(GameObject obj)
    {
        obj.transform.position = position;
        obj.transform.rotation = Quaternion.AngleAxis(yRot, Vector3.up);
    }
}
