// Balance values for farming: seed prices and the coin rewards of the scripted quests, in order.
using System;
using System.Collections.Generic;

namespace Common.Managers
{
    [Serializable]
    public class FarmSettingsModule
    {
        [Serializable]
        public class SeedCostConfig
        {
            public string name;
            public int cost;
        }

        public int defaultSeedCost = 10;
        public List<SeedCostConfig> seedCosts = new List<SeedCostConfig>();
        public List<int> questRewards = new List<int>();

        public int GetSeedCost(string seedName)
        {
            SeedCostConfig config = seedCosts.Find(c => c.name == seedName);
            return config != null ? config.cost : defaultSeedCost;
        }

        public List<int> GetQuestRewardsList()
        {
            return questRewards;
        }
    }
}
