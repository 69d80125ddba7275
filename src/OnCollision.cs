/*
 * Forwards each OnCollisionEnter to the onCollision delegate, doing nothing while none is
 * assigned.
 */
using UnityEngine;
using System;

public class OnCollision : MonoBehaviour
{
    public Action<Collision> onCollision;

    void OnCollisionEnter(Collision collision)
    {
        if (onCollision != null)
        {
            onCollision(collision);
        }
    }
}
