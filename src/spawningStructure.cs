/*
 * A placeholder structure that stands in for a placeable until that placeable's timer runs out.
 * Init subscribes once to the timer. The first Place with a placeable calls SetSize so subclasses
 * can fit their visuals. When the timer fires, the real placeable is placed at the recorded
 * position and this structure's data is removed from its chunk. If the site was removed or had
 * already finished, the placeable manager is told the object was removed instead. The removing,
 * finished and sizeSet flags carry state between these calls.
 */
using UnityEngine;
using System;
using Common.Managers;

public class SpawningStructure : BasicStructure
{
    /// <summary>
    /// Ensures SetSize runs only once, even when the structure is placed again.
    /// </summary>
    bool sizeSet = false;
    bool removing = false;
    bool finished = false;
    public override void Init(StructureInstanceData runtimeData, int lod)
    {
        base.Init(runtimeData, lod);
        this.runtimeData = runtimeData;
        if (runtimeData.spawnedPlaceable != null)
        {
            Manager.Get<TimerManager>().SubscribeToTimerFinishedOneShot(this.runtimeData.spawnedPlaceable.GetTimerKey(), OnTimerFinished);
        }

    }

    public override void Place(ChunkIndex index, Vector3 position, bool local, Plane plane, Vector3 scale)
    {
        base.Place(index, position, local, plane, scale);
        if (!sizeSet && runtimeData.spawnedPlaceable != null)
        {
            SetSize();
            sizeSet = true;
        }
    }

    public virtual void SetSize()
    {

    }

    void OnTimerFinished()
    {
        // Removal is checked before the destroyed check, so a removed site still reports its
        // placeable as removed.
        if (removing || finished)
        {
            Manager.Get<PlaceableManager>().ObjectRemoved(GetPlaceable());
            return;
        }
        // Destroyed with its chunk: the site the chunk loads again finishes the building.
        if (this == null)
            return;
        finished = true;
        // The chunk is found from this structure's current world position.
        int chunkSize = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
        var index = ChunkIndex.GetFromPosition(transform.position, chunkSize);
        runtimeData.spawnedPlaceable.GetCurrentWorldRep().Place(index, runtimeData.placePosition, runtimeData.positionOffset, runtimeData.yRot, runtimeData.biom, runtimeData.scale, runtimeData.shouldSave, runtimeData.owner, runtimeData.ingamePlaceableName);
        // Drops this site's entry from the chunk so the finished placeable takes its place.
        WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[index].structureGenerator.RemoveStructure(runtimeData);
    }

    public PlaceableObject GetPlaceable()
    {
        return runtimeData.spawnedPlaceable;
    }

    public override void Remove()
    {
        // The flag is set before the timer is zeroed, so any OnTimerFinished that follows takes
        // the removal branch.
        removing = true;
        if (runtimeData.spawnedPlaceable != null)
        {
            Manager.Get<TimerManager>().SetTimer(runtimeData.spawnedPlaceable.GetTimerKey(), 0, false);
        }
        base.Remove();
    }

    public override void AnimateOnPlaced()
    {
        // Grows the object once and then clears the flag. If the animation manager is missing, the
        // flag stays set and a later call can still animate.
        if (runtimeData.animateOnShow && Manager.Contains<CubeAnimationsManager>())
        {
            runtimeData.animateOnShow = false;
            Manager.Get<CubeAnimationsManager>().AnimateObject(gameObject, CubeAnimationsManager.GenericAnimationType.Grow);

        }


    }
}
