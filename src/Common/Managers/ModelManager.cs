// The game's configuration: one settings module per area, with the values the scene holds.
using System;
using System.Collections.Generic;

namespace Common.Managers
{
    /// <summary>
    /// Reached through Manager.Get; its Init is the empty base one, so the values are usable as
    /// soon as Awake has registered it.
    /// </summary>
    public class ModelManager : Manager
    {
        [Serializable]
        public class SOGSettings
        {
            public bool enabled = true;
            public string url;

            public bool IsSOGEnabled()
            {
                return enabled;
            }

            public string GetSOGURL()
            {
                return url;
            }
        }

        [Serializable]
        public class AdsFreeSettings
        {
            public bool buttonEnabled = true;

            public bool IsAdsFreeButtonEnabled()
            {
                return buttonEnabled;
            }
        }

        [Serializable]
        public class ModulesContext
        {
            /// <summary>
            /// Not stored: each read asks the AdUnlockHandler singleton, so it follows the current
            /// unlock state, and as a property Unity does not serialize it with the other values.
            /// </summary>
            public bool isAdsFree
            {
                get
                {
                    return MonoBehaviourSingleton<AdUnlockHandler>.get.IsAdsFree;
                }
            }
        }

        [Serializable]
        public class AdRewardConfig
        {
            public string name;
            public float value;
        }

        [Serializable]
        public class AdRewardsSettings
        {
            /// <summary>
            /// These three entries are only initial values; a scene or prefab that saved the list
            /// loads its own over them.
            /// </summary>
            public List<AdRewardConfig> configs = new List<AdRewardConfig>
            {
                new AdRewardConfig { name = "buildingskip", value = 60f },
                new AdRewardConfig { name = "softcurrency", value = 100f },
                new AdRewardConfig { name = "teleports", value = 3f }
            };

            public AdRewardConfig GetConfigForName(string name)
            {
                // Exact, case-sensitive match that returns null for an unknown name, unlike the
                // farm, generator and placeable modules, which fall back to a default price or
                // config.
                return configs.Find(config => config.name == name);
            }
        }

        /// <summary>
        /// Every module starts as a new instance, so no field is null; values saved in the scene
        /// load over these defaults.
        /// </summary>
        public SOGSettings sog = new SOGSettings();
        public AdsFreeSettings adsFree = new AdsFreeSettings();
        public ModulesContext modulesContext = new ModulesContext();
        public AdRewardsSettings adRewardsSettings = new AdRewardsSettings();
        public ResourcesSettingsModule resourcesSettings = new ResourcesSettingsModule();
        public FarmSettingsModule farmSettings = new FarmSettingsModule();
        public GeneratorSettingsModule generatorSettings = new GeneratorSettingsModule();
        public PlaceableSettingsModule placeableSettings = new PlaceableSettingsModule();
        public MinigameSettingsModule minigameSettings = new MinigameSettingsModule();
        public ChatbotSettingsModule chatbotSettings = new ChatbotSettingsModule();
        public PromoSettingsModule promoSettings = new PromoSettingsModule();
        public MarketSettingsModule marketSettings = new MarketSettingsModule();
        public DaySettingsModule daySettings = new DaySettingsModule();
    }
}
