// Balance values for gathering resources and the district gather rewards.
using System;

namespace Common.Managers
{
    [Serializable]
    public class ResourcesSettingsModule
    {
        public float resourcesGatherTime = 2.5f;
        public int resourcesRewardGatherA = 10;
        public int resourcesRewardGatherB = 50;

        public float GetResourcesGatherTime()
        {
            return resourcesGatherTime;
        }

        // Gold for a claimed district goal: A * level + B.
        public int GetResourcesRewardGatherA()
        {
            return resourcesRewardGatherA;
        }

        public int GetResourcesRewardGatherB()
        {
            return resourcesRewardGatherB;
        }
    }
}
