/*
 * Each LateUpdate replaces the local scale with VectorExtensionMethods.DiffEveryAxis of the local
 * and lossy scales.
 */
using UnityEngine;

public class ScaleKeeper : MonoBehaviour
{
    Vector3 lossyScale;
     void Start()
    {
        lossyScale = transform.lossyScale;
    }

    void LateUpdate()
    {
        transform.localScale = VectorExtensionMethods.DiffEveryAxis(transform.localScale, transform.lossyScale); ;
    }
}
