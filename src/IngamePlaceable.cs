// Links a structure standing in the world to the PlaceableObject it represents: registers it with
// the PlaceableManager when placed, counts it off when picked up or removed, and swaps it for the
// placeable's current world representation when the placeable is upgraded.
using Common.Managers;
using UnityEngine;

public abstract class IngamePlaceable : MonoBehaviour
{
    public PlaceableObject placeable;

    // The piece of a building that places the whole next representation on upgrade.
    public bool isSpawningObject;

    public virtual void OnPlaced(string placeableName, bool isSpawning = false)
    {
        isSpawningObject = isSpawning;
        placeable = Manager.Get<PlaceableManager>().GetByName(placeableName);
        Manager.Get<PlaceableManager>().AddPlaceable(this);
    }

    public virtual void OnPickup()
    {
        Manager.Get<PlaceableManager>().RemoveIngamePlaceable(this);
        Manager.Get<PlaceableManager>().ObjectRemoved(placeable);
    }

    public virtual void OnRemove()
    {
        Manager.Get<PlaceableManager>().RemoveIngamePlaceable(this);
        Manager.Get<PlaceableManager>().ObjectRemoved(placeable);
    }

    public virtual void OnUpgrade()
    {
        BasicStructure structure = GetComponent<BasicStructure>();
        StructureInstanceData runtimeData = structure.runtimeData;
        ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(structure.transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
        if (isSpawningObject)
        {
            placeable.GetCurrentWorldRep().Place(chunkIndex, runtimeData.placePosition, runtimeData.positionOffset, runtimeData.yRot, runtimeData.biom, runtimeData.scale, runtimeData.shouldSave, runtimeData.owner, runtimeData.ingamePlaceableName, runtimeData.buildNumber);
        }
        WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[chunkIndex].structureGenerator.RemoveStructure(runtimeData);
    }
}
