/*
 * Keeps one instance as a singleton and destroys the GameObjects of later duplicates; SetTarget
 * points both the rotation-copying and move-copying components at the same transform.
 */
using Game.Utils;
using UnityEngine;

public class SkyCamera : MonoBehaviour
{

    public static SkyCamera instance;

    public CopyRotation copyRot;
    public CopyMove copyMove;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SetTarget(Transform target)
    {
        copyRot.item = target;
        copyMove.item = target;
    }
}
