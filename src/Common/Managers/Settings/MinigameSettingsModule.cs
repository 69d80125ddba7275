// Balance values for the paid minigames: the ticket price and the coins paid per point, by the
// minigame's name ("duckshooting", "dunktank").
using System;
using System.Collections.Generic;

namespace Common.Managers
{
    [Serializable]
    public class MinigameSettingsModule
    {
        [Serializable]
        public class MinigameConfig
        {
            public string name;
            public int entryCost;
            public int rewardPerPoint;
        }

        public List<MinigameConfig> configs = new List<MinigameConfig>();

        public MinigameConfig GetConfigForName(string name)
        {
            return configs.Find(config => config.name == name);
        }
    }
}
