/*
 * Defines one placeable structure asset: the biomes it may appear in, its prefab, terrain effect
 * ranges, and its random scale and rotation rules. GetScale and GetRandomRotation draw from a
 * caller-supplied RandomNumbersGenerator. SpawnToParent creates the prefab as a child at
 * placePosition and grounds it through its BasicStructure component.
 */
using Common.Constants;
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;
using Structures;
using RandomNumbers;

[CreateAssetMenu(fileName = "Structure", menuName = "World/Structure", order = 1)]
public class StructureInfo : BaseStructure {
    public WorldGenerator.PixelColorsProvider.PixelType biomFlags;
    public GameObject prefab;
    [HideInInspector]
    public Vector2 placePosition;
    public Structures.Type type;
    public Structures.RotationMode rotationMode;
    public Structures.ScaleMode scaleMode = Structures.ScaleMode.None;
    public PlacingPlace placeMode;
    public float scaleMin;
    public float scaleMax;
    public Rect boundingBox;
    /// <summary>
    /// Width and depth of the rectangle, centered on the place position, that StructureInstanceData
    /// reports for FlattenRect structures.
    /// </summary>
    public int xRange;
    public int yRange;
    public float range = 0;
    public bool disableIfNoLod;
    public int limitPerChunk;
    public bool isResource;
    public StructureInfo(StructureInfo info) {
        structName = info.structName;
        placePosition = info.placePosition;
        prefab = info.prefab;
        biomFlags = info.biomFlags;
        terrainEffect = info.terrainEffect;
        type = info.type;
        rotationMode = info.rotationMode;
        scaleMode = info.scaleMode;
        placeMode = info.placeMode;
        scaleMin = info.scaleMin;
        scaleMax = info.scaleMax;
        xRange = info.xRange;
        yRange = info.yRange;
        range = info.range;
        disableIfNoLod = info.disableIfNoLod;
        limitPerChunk = info.limitPerChunk;
    }
    /// <summary>
    /// With any mode other than None, one value drawn between scaleMin and scaleMax is applied to
    /// all axes, e.g. a draw of 1.2 gives (1.2, 1.2, 1.2).
    /// </summary>
    public Vector3 GetScale(RandomNumbersGenerator rng) {
        if (scaleMode != ScaleMode.None) {
            var scale = rng.Range(scaleMin, scaleMax);
            return Vector3.one * scale;
        }
        return Vector3.one;
    }
    /// <summary>
    /// Full draws an arbitrary angle, and Fixed draws a multiple of a quarter turn (a draw of 2
    /// gives 180). Any other mode leaves the structure unrotated.
    /// </summary>
    public float GetRandomRotation(RandomNumbersGenerator rng) {
        switch (rotationMode) {
            case RotationMode.Full:
                return rng.Range(0, 360);
            case RotationMode.Fixed:
                return rng.Range(0, 4) * 90;
            default:
                return 0;
        }
    }
    /// <summary>
    /// True only when a prefab is assigned and it carries a BasicStructure component.
    /// </summary>
    public bool IsBasicOrComplex() {
        if (prefab == null) {
            return false;
        }
        if (prefab.GetComponent(typeof(BasicStructure)) != null || prefab.GetComponent<BasicStructure>() != null) {
            return true;
        }

        return false;
    }
    /// <summary>
    /// The prefab must carry a BasicStructure, because its ground offset is read after parenting.
    /// The returned list holds exactly the one new object.
    /// </summary>
    public override List<GameObject> SpawnToParent(Transform parent, Vector3 offset) {
        var result = new List<GameObject>();

        var go = Instantiate(prefab);
        var structure = go.GetComponent<BasicStructure>();
        go.transform.SetParent(parent);
        // placePosition x and y become local x and y with z at zero, adjusted per axis by the
        // parent's scale, then shifted back by offset.
        go.transform.localPosition = new Vector3(placePosition.x, placePosition.y).DiffEveryAxis(parent.localScale) - offset;
        // The ground offset is subtracted in world space after the local placement, so the
        // parent's scale does not alter it.
        go.transform.position -= structure.GetGroundPositionDiff();
        go.transform.eulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one.DiffEveryAxis(parent.localScale);
        result.Add(go);
        return result;
    }
}
