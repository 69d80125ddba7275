// A world's island as the game loads it: the biome textures and height maps (index 0 at full
// size), the polygons and the lakes.
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    public class SectorAsset : ScriptableObject
    {
        public int width;
        public SimpleSector sector;
        public Texture2D[] biomesTextures;
        public Texture2D[] heightmaps;
        public List<Lake> lakes = new List<Lake>();
    }
}
