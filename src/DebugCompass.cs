/*
 * Rotates two UI arrows against the player's yaw so they keep pointing north and south. It fetches
 * the player object again each frame until one is available.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCompass : MonoBehaviour
{
    public Image northArrow;
    public Image southArrow;

    GameObject followedObject;


    // Update is called once per frame
    void Update()
    {
        if (followedObject == null)
        {
            followedObject = WorldSupervisor.instance.GetPlayerObject();
        }
        else
        {
            // Example: at a yaw of 90 the north arrow is set to 90 and the south arrow to -90,
            // which keeps them 180 degrees apart.
            northArrow.rectTransform.eulerAngles = new Vector3(0, 0, 180 - followedObject.transform.eulerAngles.y);
            southArrow.rectTransform.eulerAngles = new Vector3(0, 0, -followedObject.transform.eulerAngles.y);
        }

    }
}
