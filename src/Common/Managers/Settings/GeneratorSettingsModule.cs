// Balance values for resource-generating buildings: the production tick and, per level, the
// upgrade time, the upgrade price in coins and the storage capacity.
using System;
using System.Collections.Generic;

namespace Common.Managers
{
    [Serializable]
    public class GeneratorSettingsModule
    {
        [Serializable]
        public class GeneratorConfig
        {
            public string name;
            public float tickTime = 10f;
            /// <summary>
            /// Unity's serializer does not save Dictionary fields, so these level tables keep the
            /// values written here, and only levels 1 to 5 have entries.
            /// </summary>
            public Dictionary<int, float> levelToBuildTime = new Dictionary<int, float>
            {
                { 1, 20f }, { 2, 60f }, { 3, 180f }, { 4, 300f }, { 5, 600f }
            };
            public Dictionary<int, int> levelToCost = new Dictionary<int, int>
            {
                { 1, 100 }, { 2, 250 }, { 3, 500 }, { 4, 1000 }, { 5, 2000 }
            };
            public Dictionary<int, int> levelToCapacity = new Dictionary<int, int>
            {
                { 1, 5 }, { 2, 8 }, { 3, 12 }, { 4, 16 }, { 5, 20 }
            };
        }

        public GeneratorConfig defaultConfig = new GeneratorConfig();
        public List<GeneratorConfig> configs = new List<GeneratorConfig>();

        public GeneratorConfig GetDefaultConfig()
        {
            return defaultConfig;
        }

        public GeneratorConfig GetConfigForName(string placeableName)
        {
            // Exact, case-sensitive match, unlike the lower-cased lookups in
            // PlaceableSettingsModule; with duplicate names the first in the list wins.
            GeneratorConfig config = configs.Find(c => c.name == placeableName);
            // An unlisted name gets defaultConfig instead of null.
            return config ?? defaultConfig;
        }

        public float GetTickTime(string placeableName)
        {
            // For example, a building with no config of its own ticks every 10 seconds, the
            // default config's tickTime.
            return GetConfigForName(placeableName).tickTime;
        }
    }
}
