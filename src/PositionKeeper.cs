/*
 * Each frame moves keptObject to this object's position on the allowed axes and keeps keptObject's
 * own coordinate on the others. It then adds positionOffset, turned by this object's rotation when
 * asLocal is set.
 */
using UnityEngine;

public class PositionKeeper : MonoBehaviour
{
    public Vector3 positionOffset;
    public GameObject keptObject;

    public bool asLocal = false;

    public bool allowX= true;
    public bool allowY = true;
    public bool allowZ = true;

    private void Update()
    {
        keptObject.transform.position = GetPos();
    }

    public Vector3 GetPos()
    {
        Vector3 newPos;

        newPos = new Vector3(allowX ? transform.position.x : keptObject.transform.position.x, allowY ? transform.position.y : keptObject.transform.position.y, allowZ ? transform.position.z : keptObject.transform.position.z);
        
        if (asLocal)
        {
            // TransformDirection applies only rotation, so scale does not stretch the offset.
            return newPos + transform.TransformDirection(positionOffset);
        }
        else
            return newPos + positionOffset;
    }
}
