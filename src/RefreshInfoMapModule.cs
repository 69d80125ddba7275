/*
 * A map module that does nothing when a polygon is selected.
 */
using Common.Managers;
using Common.Waterfall;
using Menu;
using UnityEngine;
using UnityEngine.UI;

public class RefreshInfoMapModule : MapModule
{
    public override void OnPolygonSelected(int polygonId, bool isOwned)
    {
    }
}
