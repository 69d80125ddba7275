/*
 * Keeps a world object in step with its resource-generating placeable. On placement it casts the
 * base placeable and registers itself with PassiveResourceGeneratorsManager, and pickup or removal
 * unregisters it. Each frame, Update shows a delayed notification while the placeable is not
 * generating and hides it once generation resumes. Production ticks and gathering copy the
 * capacity and generated amount from the placeable into this component. An upgrade syncs the
 * levels, unregisters, plays a shrink animation and then swaps this structure in its chunk for the
 * new level's model.
 */
using System.Collections;
using Common.Managers;
using Common.Utils;
using UnityEngine;

public class IngameResourceGeneratingStructure : IngamePlaceableStructure
{
    public ResourceGeneratingPlaceable generatingPlaceable;

    public int currentCapacity;

    public int currentGeneratedAmount;

    public GameObject spawnedNotification;

    private bool notifShowing;

    private Coroutine notificationCoroutine;

    private void Start()
    {
        // generatingPlaceable is dereferenced directly here, so it must already be assigned when
        // Start runs.
        generatingPlaceable.worldUsed = WorldSupervisor.instance.worldName;
    }

    public override void OnPlaced(string placeableName, bool isSpawning = false)
    {
        base.OnPlaced(placeableName, isSpawning);
        // The as-cast leaves generatingPlaceable null if the base placeable is some other type.
        generatingPlaceable = placeable as ResourceGeneratingPlaceable;
        Manager.Get<PassiveResourceGeneratorsManager>().AddPlaceable(this);
    }

    public virtual void Update()
    {
        // The notifShowing flag makes show and hide fire once per change of state rather than
        // every frame. ShowNotification sets it at once, even though the marker appears three
        // seconds later.
        if (!notifShowing)
        {
            if (!generatingPlaceable.IsGenerating())
            {
                ShowNotification();
            }
        }
        else if (generatingPlaceable.IsGenerating())
        {
            HideNotification();
        }
    }

    public virtual void SetPlaceable(ResourceGeneratingPlaceable placeable)
    {
        generatingPlaceable = placeable;
        GetComponent<BasicStructure>().runtimeData.buildNumber = generatingPlaceable.buildNumber;
        // The instance name is compared, case-insensitive and with "(Clone)" stripped, against the
        // current level's representation. For example "Mill_2(Clone)" against "Mill_3" differs, so
        // OnUpgrade swaps the model.
        if (!gameObject.name.Replace("(Clone)", string.Empty).ToLower().Equals(generatingPlaceable.GetCurrentWorldRep().name.ToLower()))
        {
            OnUpgrade();
        }
    }

    public override void OnPickup()
    {
        base.OnPickup();
        Manager.Get<PassiveResourceGeneratorsManager>().RemoveIngamePlaceable(this);
    }

    public override void OnRemove()
    {
        base.OnRemove();
        Manager.Get<PassiveResourceGeneratorsManager>().RemoveIngamePlaceable(this);
    }

    public override void OnUpgrade()
    {
        // Raised from the Manage screen (the placeable) or from the building's own screen (its generator), both take the level.
        generatingPlaceable.currentLevel = placeable.currentLevel = Mathf.Max(generatingPlaceable.currentLevel, placeable.currentLevel);
        // Unregisters before the coroutine removes this instance from its chunk.
        Manager.Get<PassiveResourceGeneratorsManager>().RemoveIngameFromList(this);
        BasicStructure structure = GetComponent<BasicStructure>();
        StructureInstanceData runtimeData = structure.runtimeData;
        int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
        // The chunk is taken from the current position now, because removal happens only after the
        // animation.
        ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(structure.transform.position, sizeOfChunk);
        if (Manager.Contains<QuestManager>())
        {
            // Reports a quest action of the form "upgrade." plus the lowercased placeable name.
            Manager.Get<QuestManager>().OnActionPerformed("upgrade." + placeable.placeableName.ToLower());
        }
        StartCoroutine(HideAndRemoveCoroutine(chunkIndex, runtimeData));
    }

    private IEnumerator HideAndRemoveCoroutine(ChunkIndex chunkIndex, StructureInstanceData runtimeData)
    {
        Manager.Get<CubeAnimationsManager>().AnimateObject(gameObject, CubeAnimationsManager.GenericAnimationType.Shrink);
        // Waits in real time, so Time.timeScale does not affect it, for the full shrink duration
        // before the swap.
        yield return new WaitForSecondsRealtime(Manager.Get<CubeAnimationsManager>().typeToAnimation[CubeAnimationsManager.GenericAnimationType.Shrink].duration);
        // The new level's model is placed with the stored position, offset, rotation, biome,
        // scale, owner and build number, so it takes the old spot. The old structure is removed
        // from its chunk in every case.
        if (isSpawningObject)
        {
            generatingPlaceable.GetCurrentWorldRep().Place(chunkIndex, runtimeData.placePosition, runtimeData.positionOffset, runtimeData.yRot, runtimeData.biom, runtimeData.scale, runtimeData.shouldSave, runtimeData.owner, runtimeData.ingamePlaceableName, runtimeData.buildNumber);
        }
        WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[chunkIndex].structureGenerator.RemoveStructure(runtimeData);
    }

    public virtual void OnProductionTick()
    {
        GetValues();
    }

    public virtual void ShowNotification()
    {
        // The handle is kept so HideNotification can stop the coroutine before the marker spawns.
        notificationCoroutine = StartCoroutine(ShowNotificationCoroutine());
        notifShowing = true;
    }

    private IEnumerator ShowNotificationCoroutine()
    {
        // If generation resumes within these three seconds, HideNotification stops the coroutine
        // and no marker is created.
        yield return new WaitForSecondsRealtime(3f);
        GameObject notif = Instantiate(Manager.Get<PassiveResourceGeneratorsManager>().ingameBuildingNotificationPrefab, transform);
        spawnedNotification = notif;
        Bounds bounds = RenderersBounds.MaximumBounds(gameObject);
        // The marker sits one unit above the top of the renderers' bounds. For example, center.y 2
        // and size.y 4 give a local y of 7.
        notif.transform.localPosition = new Vector3(0f, bounds.center.y + bounds.size.y + 1f, 0f);
        Manager.Get<CubeAnimationsManager>().AnimateObject(notif, CubeAnimationsManager.GenericAnimationType.Grow);
    }

    public void HideNotification()
    {
        notifShowing = false;
        // The handle is null if ShowNotification never ran.
        if (notificationCoroutine != null)
        {
            StopCoroutine(notificationCoroutine);
        }
        // Also covers the case where the coroutine was stopped before any marker was spawned.
        DestroyUtil.DestroyIfNotNull(spawnedNotification);
    }

    public virtual bool CanGather()
    {
        // Refreshes the cached fields first, so the check reflects the placeable's current amount.
        GetValues();
        return currentGeneratedAmount > 0;
    }

    public virtual void OnGather()
    {
        if (CanGather())
        {
            generatingPlaceable.OnGather();
            // Refreshes the cached fields after the placeable has handled the gather.
            GetValues();
        }
    }

    public int GetBuildNumber()
    {
        // The build number lives in BasicStructure's runtimeData. SetPlaceable and the upgrade
        // placement use the same field.
        return GetComponent<BasicStructure>().runtimeData.buildNumber;
    }

    public void SetBuildNumber(int number)
    {
        GetComponent<BasicStructure>().runtimeData.buildNumber = number;
    }

    private void GetValues()
    {
        currentCapacity = generatingPlaceable.currentCapacity;
        currentGeneratedAmount = generatingPlaceable.currentGeneratedAmount;
    }
}
