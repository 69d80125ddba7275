// What a ColliderBridge hands its object's collision and trigger messages to.
using UnityEngine;

public interface ColliderListener
{
    void OnCollisionEnter(Collision collision);

    void OnTriggerEnter(Collider other);

    void OnCollisionStay();

    void OnTriggerStay(Collider other);

    void OnTriggerExit(Collider other);
}
