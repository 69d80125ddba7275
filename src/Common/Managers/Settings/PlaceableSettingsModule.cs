// Balance values for passive placeables: price, value, count limit and experience formulas
// (a * x + b), the coins each value point earns per second, and per-placeable and per-resource
// configs.
using System;
using System.Collections.Generic;

namespace Common.Managers
{
    [Serializable]
    public class PlaceableSettingsModule
    {
        [Serializable]
        public class PlaceableConfig
        {
            public string name;
            public int startResourceValue = 1;
            public int levelRequired = 1;
            public float buildingDuration = 30f;
        }

        [Serializable]
        public class ResourceConfig
        {
            public string name;
            public float aValue = 2f;
            public float bValue = 1f;
        }

        /// <summary>
        /// The a and b of the price formula; with the defaults, x = 3 gives 50 × 3 + 100 = 250.
        /// </summary>
        public float costAValue = 50f;
        public float costBValue = 100f;
        public float resourceValueMultiplier = 1f;
        /// <summary>
        /// The a and b of the count limit; with both at 1, x = 4 gives 1 × 4 + 1 = 5.
        /// </summary>
        public float maxNumberAValue = 1f;
        public float maxNumberBValue = 1f;
        /// <summary>
        /// The a and b of the experience formula; the defaults give 10 × 2 + 20 = 40 for x = 2.
        /// </summary>
        public float expAValue = 10f;
        public float expBValue = 20f;
        /// <summary>
        /// With the default of 1, a placeable worth 5 value points earns 5 coins a second.
        /// </summary>
        public float earningPowerPerSecond = 1f;
        /// <summary>
        /// Returned for any name not in placeableConfigs, so an unmatched name gets these values
        /// instead of null.
        /// </summary>
        public PlaceableConfig defaultPlaceableConfig = new PlaceableConfig();
        public List<PlaceableConfig> placeableConfigs = new List<PlaceableConfig>();
        public ResourceConfig defaultResourceConfig = new ResourceConfig();
        public List<ResourceConfig> resourceConfigs = new List<ResourceConfig>();

        public float GetCostAValue()
        {
            return costAValue;
        }

        public float GetCostBValue()
        {
            return costBValue;
        }

        public float GetResourceValueMultiplier()
        {
            return resourceValueMultiplier;
        }

        public float GetMaxNumberAValue()
        {
            return maxNumberAValue;
        }

        public float GetMaxNumberBValue()
        {
            return maxNumberBValue;
        }

        public float GetExpAValue()
        {
            return expAValue;
        }

        public float GetExpBValue()
        {
            return expBValue;
        }

        public float GetEarningPowerPerSecond()
        {
            return earningPowerPerSecond;
        }

        // Names are looked up lower-case, as the callers pass them.
        public PlaceableConfig GetPlaceableConfigForName(string placeableName)
        {
            // Both sides are lowered with the current culture, so "Fence" matches "fence"; each
            // config needs a non-null name and placeableName must not be null, and with duplicates
            // the first in the list wins.
            PlaceableConfig config = placeableConfigs.Find(c => c.name.ToLower() == placeableName.ToLower());
            return config ?? defaultPlaceableConfig;
        }

        public ResourceConfig GetResourceConfigForName(string itemName)
        {
            ResourceConfig config = resourceConfigs.Find(c => c.name.ToLower() == itemName.ToLower());
            // The same case-insensitive rules apply here; an unknown item gets
            // defaultResourceConfig, with aValue 2 and bValue 1.
            return config ?? defaultResourceConfig;
        }
    }
}
