// Hands out the materials of the current world's biomes (BiomMaterialsConfig) to terrain chunks,
// structures and the map. A biome the config leaves out gets the config's default material tinted
// with the biome's palette colour.
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;

public class BiomMaterials : MonoBehaviour
{
    /// <summary>
    /// Change this through SetConfig. Assigning the field directly keeps materials cached from the
    /// old config.
    /// </summary>
    public BiomMaterialsConfig biomMaterialsConfig;

    /// <summary>
    /// Terrain materials by biome, filled on first request.
    /// </summary>
    private Dictionary<PixelColorsProvider.PixelType, Material> terrainMaterials = new Dictionary<PixelColorsProvider.PixelType, Material>();
    /// <summary>
    /// Holds structure materials under "BIOME.swaying" or "BIOME.still", and special materials
    /// under "structureName.BIOME", all in one dictionary.
    /// </summary>
    private Dictionary<string, Material> structureMaterials = new Dictionary<string, Material>();

    public void SetConfig(BiomMaterialsConfig config)
    {
        biomMaterialsConfig = config;
        terrainMaterials.Clear();
        structureMaterials.Clear();
    }

    public Material GetBiomMaterial(PixelColorsProvider.PixelType biom)
    {
        Material material;
        // The != null test rebuilds a cached material that Unity has since destroyed.
        if (terrainMaterials.TryGetValue(biom, out material) && material != null)
        {
            return material;
        }
        BiomMaterialsConfig.BiomMaterial entry = GetEntry(biom);
        if (entry != null && entry.material != null)
        {
            material = entry.material;
        }
        else
        {
            // A biome missing from the config, or listed without a material, gets a tinted copy of
            // the default. With no config at all it gets a fresh Standard material in the palette
            // colour.
            material = Tinted(biomMaterialsConfig != null ? biomMaterialsConfig.defaultMaterial : null, GetBiomColor(biom));
        }
        terrainMaterials[biom] = material;
        return material;
    }

    public Color GetBiomColor(PixelColorsProvider.PixelType biom)
    {
        BiomMaterialsConfig.BiomMaterial entry = GetEntry(biom);
        if (entry != null)
        {
            // A listed biome's own colour wins over the palette, even when its material is
            // missing.
            return entry.color;
        }
        return PixelColorsProvider.GetColor(biom);
    }

    public Material GetStructureMaterial(PixelColorsProvider.PixelType biom, bool swaying)
    {
        // For example OCEAN with swaying true gives the key "OCEAN.swaying".
        string key = biom + (swaying ? ".swaying" : ".still");
        Material material;
        if (structureMaterials.TryGetValue(key, out material) && material != null)
        {
            return material;
        }
        BiomMaterialsConfig.BiomMaterial entry = GetEntry(biom);
        // An entry that lacks the requested kind falls back to the config's matching default,
        // tinted.
        material = entry != null ? (swaying ? entry.swayingStructureMaterial : entry.structureMaterial) : null;
        if (material == null)
        {
            Material fallback = null;
            if (biomMaterialsConfig != null)
            {
                fallback = swaying ? biomMaterialsConfig.defaultSwayingStructureMaterial : biomMaterialsConfig.defaultStructureMaterial;
            }
            material = Tinted(fallback, GetBiomColor(biom));
        }
        structureMaterials[key] = material;
        return material;
    }

    // A copy of a structure's own material (a billboard's) tinted with the biome's colour, one per
    // structure and biome.
    public Material GetSpecialMaterial(string structureName, Material baseMaterial, PixelColorsProvider.PixelType biom)
    {
        string key = structureName + "." + biom;
        Material material;
        if (structureMaterials.TryGetValue(key, out material) && material != null)
        {
            return material;
        }
        // Even a null baseMaterial yields a material: Tinted then uses a new Standard one.
        material = Tinted(baseMaterial, GetBiomColor(biom));
        structureMaterials[key] = material;
        return material;
    }

    private BiomMaterialsConfig.BiomMaterial GetEntry(PixelColorsProvider.PixelType biom)
    {
        return biomMaterialsConfig != null ? biomMaterialsConfig.GetBiom(biom) : null;
    }

    private static Material Tinted(Material source, Color color)
    {
        // A new Material is made every time, so shared assets are never recoloured. The callers
        // cache the copy, so each key costs one copy per config.
        Material material = source != null ? new Material(source) : new Material(Shader.Find("Standard"));
        material.color = color;
        return material;
    }
}
