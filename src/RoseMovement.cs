/*
 * Each frame while enabled, places its object on a rose curve around startPosition in the local XY
 * plane, with the angle growing by speed per second.
 */
using UnityEngine;

public class RoseMovement : MonoBehaviour
{

    public float k;
    public float r = 1f;
    public float speed = 1f;
    public Vector3 startPosition;

    public bool enabled = true;


    private float angle;

    void Awake()
    {

    }

    public Vector3 GetPosition()
    {
        // The radius is r·cos(k·angle), so at angle 0 this gives startPosition plus (r, 0, 0).
        return new Vector3(startPosition.x + Mathf.Cos(k * angle) * Mathf.Cos(angle) * r,
                           startPosition.y + Mathf.Cos(k * angle) * Mathf.Sin(angle) * r,
                           startPosition.z);
    }

    private void Update()
    {
        if (!enabled)
        {
            return;
        }
        transform.localPosition = GetPosition();
        angle += speed * Time.deltaTime;
    }

}
