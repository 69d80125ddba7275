// Balance values for the marketplace: the coins one unit of each item sells for, in the order the
// market lists them; items without a config are not sold there.
using System;
using System.Collections.Generic;

namespace Common.Managers
{
    [Serializable]
    public class MarketSettingsModule
    {
        [Serializable]
        public class MarketConfig
        {
            public string name;
            public int price = 1;
        }

        public List<MarketConfig> marketConfigs = new List<MarketConfig>();

        public MarketConfig GetConfigForName(string name)
        {
            return marketConfigs.Find(config => config.name == name);
        }
    }
}
