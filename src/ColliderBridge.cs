/*
 * Passes the collision and trigger messages that Unity sends to this GameObject on to a
 * ColliderListener. Messages arriving before Initialize sets the listener are dropped. The flying
 * controller registers itself here to receive them.
 */
using UnityEngine;

public class ColliderBridge : MonoBehaviour
{
    ColliderListener listener;

    /// <summary>
    /// Use this to attach ColliderBridge to ColliderListener
    /// </summary>
    /// <param name="l"></param>
    public void Initialize(ColliderListener l)
    {
        listener = l;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (listener != null)
        {
            listener.OnCollisionEnter(collision);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (listener != null)
        {
            listener.OnTriggerEnter(other);
        }
    }

    /// <summary>
    /// This callback takes no parameter, so the listener gets no collision details for stay events.
    /// </summary>
    void OnCollisionStay()
    {
        if (listener != null)
        {
            listener.OnCollisionStay();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (listener != null)
        {
            listener.OnTriggerStay(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (listener != null)
        {
            listener.OnTriggerExit(other);
        }
    }
}
