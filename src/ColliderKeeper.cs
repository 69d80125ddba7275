/*
 * Keeps a list of the GameObjects currently touching this object's colliders, from both collision
 * and trigger contacts: Enter and Stay add an object once, and Exit removes it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс который хранит информацию о коллиодерах которые касались нашего коллайдера в настоящее время
/// </summary>
public class ColliderKeeper : MonoBehaviour
{
    /// <summary>
    /// Holds one entry per GameObject, not per contact, so the first Exit from any of an object's
    /// colliders removes it; a remaining contact adds it back on its next Stay.
    /// </summary>
    public List<GameObject> collidingObjects = new List<GameObject>();

    void OnCollisionEnter(Collision collision)
    {
        if (!collidingObjects.Contains(collision.gameObject))
        {
            collidingObjects.Add(collision.gameObject);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (!collidingObjects.Contains(collision.gameObject))
        {
            collidingObjects.Add(collision.gameObject);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collidingObjects.Contains(collision.gameObject))
        {
            collidingObjects.Remove(collision.gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!collidingObjects.Contains(other.gameObject))
        {
            collidingObjects.Add(other.gameObject);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (!collidingObjects.Contains(other.gameObject))
        {
            collidingObjects.Add(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (collidingObjects.Contains(other.gameObject))
        {
            collidingObjects.Remove(other.gameObject);
        }
    }
}
