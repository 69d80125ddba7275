/*
 * Holds the last non-trigger collider overlapping this trigger, and active reports whether one is
 * held. Exit clears it, and OnTriggerStay refills it on later physics steps while another stays
 * overlapping.
 */
using UnityEngine;
using RTS;

public class TriggerIndicator : MonoBehaviour
{
    public bool active
    {
        get
        {
            return activeCollider != null;
        }
    }

    public Collider activeCollider
    {
        get;
        private set;
    }

    void OnTriggerEnter(Collider collider)
    {
        if( !collider.isTrigger )
            activeCollider = collider;

    }

    void OnTriggerStay(Collider collider)
    {
        if (!collider.isTrigger)
            activeCollider = collider;
    }

    void OnTriggerExit(Collider collider)
    {
        if(!collider.isTrigger)
            activeCollider = null;
    }
}
