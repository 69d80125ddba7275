// The look of a world's biomes: for each biome the terrain material, the colour the map paints it
// with, and the materials its structures take (plain and swaying in the wind).
using System;
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;

[CreateAssetMenu(fileName = "BiomMaterials", menuName = "World/BiomMaterialsConfig", order = 1)]
public class BiomMaterialsConfig : ScriptableObject
{
    [Serializable]
    public class BiomMaterial
    {
        public PixelColorsProvider.PixelType biom;
        public Material material;
        public Color color;
        public Material structureMaterial;
        public Material swayingStructureMaterial;
    }

    public List<BiomMaterial> bioms = new List<BiomMaterial>();
    // used for biomes the list leaves out
    public Material defaultMaterial;
    public Material defaultStructureMaterial;
    public Material defaultSwayingStructureMaterial;

    public BiomMaterial GetBiom(PixelColorsProvider.PixelType biom)
    {
        return bioms.Find(entry => entry.biom == biom);
    }
}
