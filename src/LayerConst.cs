/*
 * Names the project's layers and turns them into layer indices, for setting a GameObject's layer,
 * or into bit masks, for physics queries. NameToLayer returns -1 for a name missing from the layer
 * settings.
 */
using UnityEngine;

public class LayerConst
{
    public const string INTERACTABLE_LAYER = "Interactable";
    public const string TERRAIN_LAYER = "Terrain";
    public const string WATER_LAYER = "Water";
    public const string STRUCTURE_LAYER = "Structure";
    public const string PREVIEW_LAYER = "ModelPreview";
    public const string MAP_LAYER = "Map";


    public static int GetMapLayer()
    {
        return LayerMask.NameToLayer(MAP_LAYER);
    }

    public static int GetInteractableLayer()
    {
        return LayerMask.NameToLayer(INTERACTABLE_LAYER);
    }

    /// <summary>
    /// GetMask gives the bit for the layer, not its index: layer 8 becomes 1 &lt;&lt; 8 = 256.
    /// </summary>
    public static int GetInteractableLayerMask()
    {
        return LayerMask.GetMask(INTERACTABLE_LAYER);
    }

    public static int GetPreviewLayer()
    {
        return LayerMask.NameToLayer(PREVIEW_LAYER);
    }

    public static int GetPreviewLayerMask()
    {
        return LayerMask.GetMask(PREVIEW_LAYER);
    }

    public static int GetTerrainLayer()
    {
        return LayerMask.NameToLayer(TERRAIN_LAYER);
    }

    public static int GetTerrainLayerMask()
    {
        return LayerMask.GetMask(TERRAIN_LAYER);
    }

    public static int GetStructureLayer()
    {
        return LayerMask.NameToLayer(STRUCTURE_LAYER);
    }

    public static int GetStructureLayerMask()
    {
        return LayerMask.GetMask(STRUCTURE_LAYER);
    }

    /// <summary>
    /// Combines the terrain and structure bits into one mask, the same as GetMask with both names:
    /// terrain 8 and structure 9 give 256 | 512 = 768.
    /// </summary>
    public static int GetFurnitureMask()
    {
        int tLayer = GetTerrainLayer();
        int sLayer = GetStructureLayer();
        int tMask = 1 << tLayer;
        int sMask = 1 << sLayer;
        int furnitureMask = tMask | sMask;

        return furnitureMask;
    }

    public static int GetWaterLayer()
    {
        return LayerMask.NameToLayer(WATER_LAYER);
    }

    public static int GetWaterLayerMask()
    {
        return LayerMask.GetMask(WATER_LAYER);
    }
}
