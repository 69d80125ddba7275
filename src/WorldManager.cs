/*
 * Holds the configured worlds, the selected index and per-world progress kept in PlayerPrefs. That
 * progress is a count of bought lands, which drives the land price, and a count of adverts still
 * needed before an advert-locked world opens.
 */
using System;
using Common.Managers;
using Common.Utils;
using UnityEngine;

public class WorldManager : Manager {
    [SerializeField] public World[] worlds;
    public int baseLandValue = 100;
    public float additionalLandValue = 0.05f;

    private int currentWorldIndex = 0;
    public int landValue {
        get {
            // The price grows linearly with lands bought in the current world. With base 100, rate
            // 0.05 and 3 lands it is 100 + (int)15 = 115. The cast truncates, so base 90 with 1
            // land gives 94.
            return baseLandValue + (int) (baseLandValue *
                                             PlayerPrefs.GetInt(currentWorld.world.name + "." + LANDS_UNLOCKED_COUNT)
                                             * additionalLandValue
                                         );
        }
    }

    public int CurrentWorldIndex
    {
        get => currentWorldIndex;
        private set => currentWorldIndex = value;
    }

    /// <summary>
    /// Indexes worlds directly, so SelectWorld must be given a value from 0 to worldCount - 1.
    /// </summary>
    public World currentWorld {
        get { return worlds[CurrentWorldIndex]; }
    }

    private const string LANDS_UNLOCKED_COUNT = "lands.unlocked.count";
    public int worldCount{
        get { return worlds.Length; }
    }
    public void SelectWorld(int index){
        CurrentWorldIndex = index;
    }

    public override void Init() {
        CurrentWorldIndex = 0;
    }

    public void OnLandBought() {
        // Land counts are keyed by the config object's name, while ad counts below use its
        // worldName field.
        var unlockedLands = PlayerPrefs.GetInt(currentWorld.world.name + "." + LANDS_UNLOCKED_COUNT, 0);
        PlayerPrefs.SetInt(currentWorld.world.name + "." + LANDS_UNLOCKED_COUNT, unlockedLands + 1);

        // QuestManager is told only when it is registered.
        if (Contains<QuestManager>()) {
            Get<QuestManager>().OnActionPerformed("bought.land");
        }
    }

    [Serializable]
    public class World {
        public WorldCreatorConfig world;
        public WorldGenerator.SectorAsset sector;
        public BiomMaterialsConfig biomMaterialsConfig;
        public bool watchAdToUnlock;
        public int numberOfAds;

        private string keyAdsToUnlockCount() {
            return world.worldName + ".adstounlock";
        }
        /// <summary>
        /// The first read seeds the stored count with numberOfAds, so a world set to 0 ads unlocks
        /// at once; any count at or below zero means unlocked.
        /// </summary>
        public bool isUnlocked {
            get {
                if (!watchAdToUnlock) {
                    return true;
                }
                if (PlayerPrefs.HasKey(keyAdsToUnlockCount())) {
                    return PlayerPrefs.GetInt(keyAdsToUnlockCount()) <= 0;
                }
                PlayerPrefs.SetInt(keyAdsToUnlockCount(), numberOfAds);
                return PlayerPrefs.GetInt(keyAdsToUnlockCount()) <= 0;
            }
        }

        public int adsLeftToWatch {
            get {
                if (PlayerPrefs.HasKey(keyAdsToUnlockCount())) {
                    return PlayerPrefs.GetInt(keyAdsToUnlockCount());
                }
                PlayerPrefs.SetInt(keyAdsToUnlockCount(), numberOfAds);
                return numberOfAds;
            }
        }

        public void ReduceAdsWatched() {
            // Nothing is written until one of the getters has seeded the key, and the count is not
            // held at zero.
            if (PlayerPrefs.HasKey(keyAdsToUnlockCount())) {
                var currentCount = PlayerPrefs.GetInt(keyAdsToUnlockCount());
                PlayerPrefs.SetInt(keyAdsToUnlockCount(), currentCount - 1);
            }
        }
        
        public GameObject model;
    }
}
