/*
 * Holds the state of one placed structure and keeps it serializable: nullable values and the
 * placeable reference are copied into plain fields before serialization and restored afterwards.
 * prefabID is the key used to fetch the shared StructureInfo from the world's structure
 * supervisor.
 */
using System;
using UnityEngine;
using Common.Managers;
using static WorldGenerator.PixelColorsProvider;
using Structures;
using Common.Constants;

[Serializable]
public class StructureInstanceData : ISerializationCallbackReceiver {

    public string prefabID;
    [SerializeField]
    public Vector2 _placePosition;
    public PixelType biom;
    public Vector3 positionOffset;
    public string owner;
    /// <summary>
    /// float.MinValue means no saved height. Any other value is restored into yPosition after
    /// loading.
    /// </summary>
    public float savedYPosition = float.MinValue;
    public float? yPosition;
    public float yRot;
    public Vector3 scale;
    public bool hasPlaceable;
    public bool isCenter;
    public bool shouldSave;
    public string spawnedPlaceableName = string.Empty;
    public string ingamePlaceableName = string.Empty;
    public int buildNumber = -1;

    public PlaceableObject spawnedPlaceable;

    public bool animateOnShow;

    public int savedTutorialIndex = -1;
    public int? tutorialIndex;

    public StructureInstanceData(string name, Vector2 placePosition, Vector3 positionOffset, float yRot, PixelType biom, Vector3 scale, bool shouldSave = false, string owner = null) {
        this.prefabID = name;
        this.placePosition = placePosition;
        this.positionOffset = positionOffset;
        this.yRot = yRot;
        this.biom = biom;
        this.scale = scale;
        this.shouldSave = shouldSave;
        this.owner = owner;
    }

    public Vector2 placePosition {
        get => _placePosition;
        set {
            _placePosition = value;
        }
    }

    /// <summary>
    /// Only FlattenRect structures report an area: a rectangle centered on placePosition. For
    /// example, position (10, 20) with ranges 4 and 6 gives Rect(8, 17, 4, 6). Unknown IDs and
    /// other effects return null.
    /// </summary>
    public Rect? GetStructureAffectedPositions() {
        var strInfo = ProvideInfo();
        if (strInfo == null) {
            return null;
        }
        if (strInfo.terrainEffect == TerrainEffect.FlattenRect) {
            return new Rect(placePosition.x - strInfo.xRange * 0.5f, placePosition.y - strInfo.yRange * 0.5f, strInfo.xRange, strInfo.yRange);
        }
        return null;
    }

    public StructureInfo ProvideInfo() {
        // Requires the supervisor's Init to have filled its name table.
        return WorldSupervisor.instance.structureSupervisor.GetInfoByName(this.prefabID);
    }

    public void OnBeforeSerialize() {
        if (this.yPosition.HasValue) {
            savedYPosition = this.yPosition.Value;
        }
        if (this.tutorialIndex.HasValue) {
            savedTutorialIndex = this.tutorialIndex.Value;
        }

        // The placeable is stored by name and looked up again through PlaceableManager after
        // loading.
        if (spawnedPlaceable != null) {
            spawnedPlaceableName = spawnedPlaceable.placeableName;
        }
    }

    public void OnAfterDeserialize() {
        if (savedYPosition != float.MinValue) {
            this.yPosition = savedYPosition;
        }
        // Only indices of 1 or more are restored, so a saved 0 or the default -1 leaves
        // tutorialIndex null.
        if (savedTutorialIndex >= 1) {
            this.tutorialIndex = savedTutorialIndex;
        }

        if (spawnedPlaceableName.IsNOTNullOrEmpty()) {
            spawnedPlaceable = Manager.Get<PlaceableManager>().GetByName(spawnedPlaceableName);
        }
    }



}
