/*
 * Base asset for objects placed in the world. By default, placing registers the object with the
 * PlaceableManager and counts it in stats. Spawning, size, name and icon return empty defaults.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Utils;
using UnityEngine;
using WorldGenerator;

public abstract class WorldRepresentation : ScriptableObject
{
    public virtual void OnEnablePlacing(PlaceableObject placeable, bool constructionSite = true,
        bool spawningObject = false, bool pickup = false)
    {
    }

    public virtual void OnPlaced(bool constructionSite)
    {
        Manager.Get<PlaceableManager>().ObjectPlaced(this, constructionSite);
    }


    /// <summary>
    /// Overrides register and count the spawn only if they call this base method.
    /// </summary>
    public virtual void Place(ChunkIndex chunkIndex, Vector2 pos, Vector3 offset, float yRot,
        PixelColorsProvider.PixelType biom,
        Vector3 scale, bool shouldSave = false, string owner = null, string placeableName = null, int buildNumber = -1)
    {
        Manager.Get<PlaceableManager>().ObjectSpawned(this);
        Manager.Get<StatsManager>().PassivePlaceablePlaced();
    }

    public virtual List<GameObject> SpawnToParent(Transform parent, Vector3 offset)
    {
        return new List<GameObject>();
    }

    public virtual Vector3 GetSize()
    {
        return Vector3.zero;
    }

    public virtual string GetTranslatedName()
    {
        return string.Empty;
    }

    public virtual Sprite GetIcon()
    {
        return null;
    }
}
