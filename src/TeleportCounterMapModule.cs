/*
 * Shows the shared teleport count in an optional text whenever a map polygon is selected.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class TeleportCounterMapModule : MapModule
{
    public Text text;

    public override void OnPolygonSelected(int polygonId, bool isOwned)
    {
        if (text != null)
            text.text = TeleportMapModule.teleportNum.ToString();
    }
}
