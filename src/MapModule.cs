/*
 * Base for map side panels. Init stores the polygon drawer and the refresh and notification
 * callbacks, then calls the overridable Init so subclasses can use them. Each subclass reacts to
 * polygon selection.
 */
using System;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using WorldGenerator;

public abstract class MapModule : MonoBehaviour, IMapCallbacks
{
    protected PolygonSectorDrawer polygonSectorDrawer;
    protected Action refreshMap;
    protected Action checkNotifications;

    public void Init(PolygonSectorDrawer polygonSectorDrawer, Action refreshMap, Action checkNotifications)
    {
        this.polygonSectorDrawer = polygonSectorDrawer;
        this.refreshMap = refreshMap;
        this.checkNotifications = checkNotifications;
        
        Init();
    }

    public virtual void Init() {}

    public abstract void OnPolygonSelected(int polygonId, bool isOwned);

    protected Vector3 GetMapPositionFromPolygon(int polygonId)
    {
        Vector2i polygonCenter = polygonSectorDrawer.polygonsData[polygonId].centroid;
        int textureSize = WorldSupervisor.instance.GetWorldConfig().sizeOfTexture;
        // Turns a polygon centroid in texture pixels into a world position. x is offset and
        // mirrored, z is offset, and both are scaled by GetDataSizeDiffrence; the height comes
        // from sectorKeeper.
        return new Vector3(-((polygonCenter.x - textureSize / 1.9f) * WorldSupervisor.GetDataSizeDiffrence()), WorldSupervisor.instance.sectorKeeper.GetHeightReal(polygonCenter), (polygonCenter.y - textureSize / 1.95f) * WorldSupervisor.GetDataSizeDiffrence());
    }
}
