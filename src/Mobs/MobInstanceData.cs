// One placed mob of a chunk: its kind, where on the chunk's grid it stands, its offset, rotation
// and the biome it was placed in.
using System;
using UnityEngine;
using WorldGenerator;

namespace Mobs
{
    [Serializable]
    public class MobInstanceData
    {
        public string mobName;
        public Vector2 placePosition;
        public Vector3 positionOffset;
        public float yRot;
        public PixelColorsProvider.PixelType biom;

        public MobInstanceData(string name, Vector2 placePosition, Vector3 positionOffset, float yRot, PixelColorsProvider.PixelType biom)
        {
            this.mobName = name;
            this.placePosition = placePosition;
            this.positionOffset = positionOffset;
            this.yRot = yRot;
            this.biom = biom;
        }

        public MobInfo ProvideInfo()
        {
            return WorldSupervisor.instance.mobSupervisor.GetInfoByName(mobName);
        }
    }
}
