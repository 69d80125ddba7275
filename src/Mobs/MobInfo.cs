// One kind of mob: its prefab, the biomes it lives in and how many of it a chunk gets and how
// they herd.
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;

namespace Mobs
{
    [CreateAssetMenu(fileName = "Mob", menuName = "World/Mob", order = 2)]
    public class MobInfo : ScriptableObject
    {
        public string mobName;
        public GameObject prefab;
        public List<PixelColorsProvider.PixelType> bioms = new List<PixelColorsProvider.PixelType>();
        public int limitPerChunk = 3;
        // A kind with at least this many mobs in a chunk may be gathered into a herd.
        public int minimalGroupSize = 2;
        public float groupingProbability = 0.5f;
    }

    [CreateAssetMenu(fileName = "MobList", menuName = "World/MobList", order = 3)]
    public class MobList : ScriptableObject
    {
        public List<MobInfo> possibleMobs = new List<MobInfo>();
    }
}
