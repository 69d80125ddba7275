/*
 * Represents one placed world structure and switches its look by distance. Init stores the
 * instance data, looks up the structure's info and loads a LOD. LoadLod picks a biome material,
 * swaps the mesh between the LOD meshes and an optional billboard, and turns colliders on or off.
 * Place sets position, rotation and scale, computes world bounds, registers the structure as a
 * resource and may play a grow animation. Pickup and Remove take the structure's data out of its
 * chunk's structure generator. Init has to run before Place, because Place reads structureInfo,
 * runtimeData and the billboard flag that LoadLod sets.
 */
using System;
using System.Collections;
using Common.Managers;
using Common.Utils;
using UnityEngine;

public class BasicStructure : MonoBehaviour
{
    private const string WorldAssetsMaterialName = "WorldAssets";
    private const string BillboardString = "billboard";

    public bool swaying;
    public string meshName;
    public Mesh[] meshes;
    private MeshRenderer[] childMeshRenderers;
    public GameObject groundPosition;
    private Audio.SoundSource _soundSource;
    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    [HideInInspector]
    public StructureInfo structureInfo;
    [HideInInspector]
    public StructureInstanceData runtimeData;
    private Plane? plane;
    private Collider[] colliders;
    public bool disableLodChange;
    public Bounds bounds;
    public Material billboardMaterial;
    public Mesh billboardMesh;
    public Vector3 billboardSize;
    private bool billboardIsActive;
    private Vector3 scaleAtPlacing;
    public bool allowBiomRecolor = true;
    /// <summary>
    /// Starts at -1 so that the first LoadLod call with any real LOD index is not skipped as a
    /// repeat.
    /// </summary>
    private int currentLod = -1;

    public Audio.SoundSource soundSource
    {
        get
        {
            if (_soundSource == null)
            {
                _soundSource = GetComponent<Audio.SoundSource>();
            }
            return _soundSource;
        }
    }

    public void Awake()
    {
        meshFilter = GetComponentInChildren<MeshFilter>();
        meshRenderer = GetComponentInChildren<MeshRenderer>();
    }

    public virtual void Init(StructureInstanceData runtimeData, int lod)
    {
        // If ProvideInfo returns null, the data is stored but no LOD is loaded and no tutorial
        // marker is added.
        this.runtimeData = runtimeData;
        structureInfo = runtimeData.ProvideInfo();
        if (structureInfo == null)
        {
            return;
        }
        LoadLod(lod);
        if (runtimeData.tutorialIndex.HasValue)
        {
            TutorialObject tutorialObject = gameObject.AddComponent<TutorialObject>();
            tutorialObject.tutorialIndex = runtimeData.tutorialIndex.Value;
        }
    }

    /// <summary>
    /// Returns early on a repeated LOD, and also when there are no LOD meshes. Example with three
    /// meshes: lod 1 shows meshes[1]. lod 3 shows the billboard if one is set, and otherwise clamps
    /// to meshes[2]. Colliders stay enabled only while currentLod is below 1.
    /// </summary>
    public virtual void LoadLod(int lod)
    {
        if (lod == currentLod)
        {
            return;
        }
        if (meshes.Length == 0)
        {
            return;
        }
        // This is set before DecideMaterial, which compares currentLod with the mesh count to
        // choose the billboard material.
        currentLod = lod;
        DecideMaterial();
        InitComponents();
        bool hasLodMesh = lod < meshes.Length;
        // Without a billboard to fall back on, a structure flagged disableIfNoLod is hidden once
        // lod reaches meshes.Length. It is shown again when a lower LOD comes back.
        if (structureInfo.disableIfNoLod && billboardMesh == null)
        {
            gameObject.SetActive(hasLodMesh);
        }
        // When LOD change is disabled, the material and activation above still update, but the
        // mesh and colliders are left alone.
        if (disableLodChange)
        {
            return;
        }
        if (!hasLodMesh && billboardMesh != null)
        {
            meshFilter.mesh = billboardMesh;
            billboardIsActive = true;
        }
        else
        {
            meshFilter.mesh = meshes[Mathf.Min(lod, meshes.Length - 1)];
            billboardIsActive = false;
        }
        EnableColliders(currentLod < 1);
    }

    protected void InitComponents()
    {
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }
        if (meshRenderer == null)
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
    }

    /// <summary>
    /// Recolouring happens if this structure allows it, or if the world supervisor forces it for
    /// all assets.
    /// </summary>
    protected virtual bool ShouldRecolor()
    {
        return allowBiomRecolor || WorldSupervisor.instance.ForceAssetsRecolor();
    }

    protected virtual void DecideMaterial()
    {
        if (!ShouldRecolor())
        {
            return;
        }
        // This uses the same test as the billboard branch in LoadLod, so the billboard gets its
        // special per-structure material and every other LOD gets the shared biome material.
        if (currentLod >= meshes.Length && billboardMesh != null)
        {
            meshRenderer.material = WorldSupervisor.instance.biomMaterials.GetSpecialMaterial(structureInfo.structName, billboardMaterial, runtimeData.biom);
        }
        else
        {
            Material material = WorldSupervisor.instance.biomMaterials.GetStructureMaterial(runtimeData.biom, swaying);
            meshRenderer.material = material;
        }
    }

    /// <summary>
    /// Gives the world-space offset from the structure's root to its ground marker, or zero when
    /// there is no marker.
    /// </summary>
    public Vector3 GetGroundPositionDiff()
    {
        if (groundPosition == null)
        {
            return Vector3.zero;
        }
        return groundPosition.transform.position - transform.position;
    }

    /// <summary>
    /// The collider list is collected once, on the first call, and reused after that.
    /// </summary>
    protected void EnableColliders(bool enable)
    {
        if (colliders == null)
        {
            colliders = GetComponentsInChildren<Collider>();
        }
        Array.ForEach(colliders, col => col.enabled = enable);
    }

    public virtual void Place(ChunkIndex index, Vector3 position, bool local, Plane plane, Vector3 scale)
    {
        this.plane = plane;
        scaleAtPlacing = scale;
        // Subtracting the ground marker's local offset puts the marker, not the root, at the
        // requested position. The same subtraction is used whether the position is local or world.
        if (groundPosition != null)
        {
            if (local)
            {
                transform.localPosition = position - groundPosition.transform.localPosition;
            }
            else
            {
                transform.position = position - groundPosition.transform.localPosition;
            }
        }
        else if (local)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
        SetRotation(plane);
        // The billboard uses its own base size combined with the placement scale. LOD meshes use
        // the placement scale as it is.
        if (billboardIsActive)
        {
            transform.localScale = billboardSize.MulEveryAxis(scale);
        }
        else
        {
            transform.localScale = scale;
        }
        bounds = RenderersBounds.MaximumBounds(gameObject);
        // The code adds transform.position to the bounds centre, moving it from object-relative
        // space into world space.
        bounds.center += transform.position;
        // This runs after the transform is set, because the resource id comes from GetId and so
        // from the final world position.
        RegisterResource(index, position);
        AnimateOnPlaced();
    }

    public virtual void AnimateOnPlaced()
    {
        // The flag is cleared before the animation starts, so each instance data grows only once,
        // even if it is placed again later.
        if (runtimeData.animateOnShow && Manager.Contains<CubeAnimationsManager>())
        {
            runtimeData.animateOnShow = false;
            Manager.Get<CubeAnimationsManager>().AnimateObject(gameObject, CubeAnimationsManager.GenericAnimationType.Grow);
            if (WorldSupervisor.instance.structureSupervisor.particlesOnBuild && gameObject.HasComponent<IngamePlaceable>())
            {
                StartCoroutine(FireWorksCoroutine());
            }
        }
    }

    private IEnumerator FireWorksCoroutine()
    {
        // Real-time seconds are used, so the one-second delay also passes while time scale is
        // changed.
        yield return new WaitForSecondsRealtime(1f);
        GameObject particles = Instantiate(WorldSupervisor.instance.structureSupervisor.particlesOnBuildPrefab, transform);
        Bounds structureBounds = RenderersBounds.MaximumBounds(gameObject);
        // The particles sit above the structure. For example, a bounds centre y of 2 and a size y
        // of 4 give a local height of 2 + 4 + 1 = 7.
        particles.transform.localPosition = new Vector3(0f, structureBounds.center.y + structureBounds.size.y + 1f, 0f);
    }

    private void RegisterResource(ChunkIndex index, Vector3 position)
    {
        // A structure marked as a resource must also have a CollectableInteractable, because its
        // item name is read from it.
        if (!structureInfo.isResource)
        {
            return;
        }
        string itemName = GetComponent<CollectableInteractable>().collectable.itemName;
        WorldSupervisor.instance.sectorKeeper.RegisterResourceInDistrict(index, position, GetId(), itemName);
    }

    /// <summary>
    /// With AsPlaneNormal, the structure's up direction is first turned to the negated plane
    /// normal. It is then turned by -yRot about the normal, which is a turn of yRot about its own
    /// up direction. In every other case it gets only a yaw of yRot about world up.
    /// </summary>
    private void SetRotation(Plane plane)
    {
        bool alignToPlane = structureInfo.terrainEffect == Structures.TerrainEffect.AsPlaneNormal;
        if (alignToPlane)
        {
            transform.rotation = Quaternion.FromToRotation(Vector3.up, -plane.normal);
        }
        Vector3 axis = alignToPlane ? plane.normal : Vector3.up;
        float angle = alignToPlane ? -runtimeData.yRot : runtimeData.yRot;
        transform.rotation = Quaternion.AngleAxis(angle, axis) * (alignToPlane ? transform.rotation : Quaternion.identity);
    }

    /// <summary>
    /// The id is the world position with four decimals, for example (1.5, 0, -2) becomes
    /// "1.5000|0.0000|-2.0000". Moving the object changes its id.
    /// </summary>
    public virtual string GetId()
    {
        Vector3 position = transform.position;
        return string.Format("{0:0.0000}|{1:0.0000}|{2:0.0000}", position.x, position.y, position.z);
    }

    public void Pickup()
    {
        StartCoroutine(PickupCoroutine());
    }

    /// <summary>
    /// The work waits until the end of the frame. The chunk is found from the current position. The
    /// matching placing module is told, placing is enabled again for this structure, and the data
    /// is removed from that chunk's generator.
    /// </summary>
    private IEnumerator PickupCoroutine()
    {
        yield return new WaitForEndOfFrame();
        int chunkSize = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
        ChunkIndex index = ChunkIndex.GetFromPosition(transform.position, chunkSize);
        IngamePlaceable placeable = GetComponent<IngamePlaceable>();
        GameplayModules placingModule = runtimeData.ProvideInfo().GetPlacingModule();
        if (placingModule == GameplayModules.StructurePlacing)
        {
            Menu.StructurePlacerModule.PickedUpStructure(runtimeData, index);
        }
        if (placingModule == GameplayModules.FurniturePlacing)
        {
            Menu.FurniturePlacingModule.PickedUpStructure(runtimeData, index);
        }
        if (placeable)
        {
            runtimeData.ProvideInfo().OnEnablePlacing(placeable.placeable, false, placeable.isSpawningObject, true);
            placeable.OnPickup();
        }
        else
        {
            runtimeData.ProvideInfo().OnEnablePlacing(null, false, false, true);
        }
        WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[index].structureGenerator.RemoveStructure(runtimeData);
    }

    /// <summary>
    /// Unlike Pickup, this runs at once and tells no placing module. It only notifies the placeable
    /// component, if there is one, and removes the data from its chunk.
    /// </summary>
    public virtual void Remove()
    {
        int chunkSize = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
        ChunkIndex index = ChunkIndex.GetFromPosition(transform.position, chunkSize);
        IngamePlaceable placeable = GetComponent<IngamePlaceable>();
        if (placeable)
        {
            placeable.OnRemove();
        }
        WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[index].structureGenerator.RemoveStructure(runtimeData);
    }
}
