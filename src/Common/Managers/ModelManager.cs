// The game's configuration: one settings module per area, with the values the scene holds.
using System;
using System.Collections.Generic;

namespace Common.Managers
{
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
            public List<AdRewardConfig> configs = new List<AdRewardConfig>();

            public AdRewardConfig GetConfigForName(string name)
            {
                return configs.Find(config => config.name == name);
            }
        }

        public SOGSettings sog = new SOGSettings();
        public AdsFreeSettings adsFree = new AdsFreeSettings();
        public ModulesContext modulesContext = new ModulesContext();
        public AdRewardsSettings adRewardsSettings = new AdRewardsSettings();
    }
}
