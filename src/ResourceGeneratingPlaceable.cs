/*
 * Produces one item over time while its fuel items last. It reads tick time, capacity, build time
 * and cost for each level from the generator settings, looked up by placeableName. Two timers
 * drive it: when the building's own generation timer finishes, amountToGenerate is added and the
 * timer restarts, while the shared global tick drains each fuel value and freezes the generation
 * timer whenever the building cannot generate. Upgrades run on a separate timer that calls Upgrade
 * when it finishes. State is saved as JSON under saveKey, and LoadFromSaved replays the time spent
 * offline in global-tick steps to catch up fuel use and output.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Utils;
using Equipment;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Placeable", menuName = "World/Building/PlaceableResourceGenerator", order = 2)]
public class ResourceGeneratingPlaceable : PlaceableObject
{
    public const string SAVED_PLACEABLE_PREFIX = "PlaceableObject.Generating.";
    public const string TIMER_PREFIX_GENERATING = "timer.placeable.generating.";
    public const string BUILD_NUMBER_PREFIX = "placeable.generating.build.number.";
    /// <summary>
    /// Seconds between generation ticks, read from config by name on every access, so it is the
    /// same for every level.
    /// </summary>
    public float timeToGenerate
    {
        get { return Manager.Get<ModelManager>().generatorSettings.GetTickTime(placeableName); }
    }

    public float upgradeDuration
    {
        get
        {
            // Uses the build time of the next level (currentLevel + 1) and falls back to 20
            // seconds when the config has no entry for it.
            if (!Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToBuildTime
                .ContainsKey(currentLevel + 1))
            {
                return 20f;
            }

            return Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToBuildTime[
                currentLevel + 1];
        }
    }

    public int upgradeCost
    {
        get
        {
            // Returns -1 when the config has no cost for the next level.
            if (!Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToCost
                .ContainsKey(currentLevel + 1)) return -1;
            return Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToCost[
                currentLevel + 1];
        }
    }
    public Dictionary<Item, float> itemToRefillValue = new Dictionary<Item, float>();

    public Dictionary<Item, float> itemToOnTickUseValue = new Dictionary<Item, float>();
    public Item generatedItem;
    public Item[] itemsNeededToWork;
    /// <summary>
    /// Fuel level for each needed item as a fraction of a full tank. It stays null until
    /// PrepareDictionaries fills it with zeros, and the tick paths clamp it to 0..1.
    /// </summary>
    public Dictionary<Item, float> itemToCurrentFillValue;
    public PlaceableTypes placeableType;
    public int currentResourceMultiplier = 1;
    public string worldUsed;
    public int amountToGenerate;

    /// <summary>
    /// Maximum stored output at the current level; it is indexed directly, so a level missing from
    /// levelToCapacity throws KeyNotFoundException.
    /// </summary>
    [HideInInspector] public int currentCapacity
    {
        get { return Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToCapacity[currentLevel]; }
    }
    [HideInInspector]
    public int buildNumber;
    private int _currentGeneratedAmount;
    [HideInInspector]
    public int currentGeneratedAmount
    {
        get { return _currentGeneratedAmount; }
        // Clamping caps any overshoot silently, e.g. with capacity 10 and an amount of 8, adding 5
        // leaves 10.
        set
        {
            _currentGeneratedAmount = Mathf.Clamp(value, 0, currentCapacity);
        }
    }

    public string saveKey
    {
        get
        {
            // Prefixes the world name when a WorldManager exists, and replaces spaces afterwards,
            // e.g. "Saw Mill" with build 500 and no WorldManager gives
            // "PlaceableObject.Generating.Saw_Mill.500".
            return (Manager.Contains<WorldManager>()
                ? worldUsed + "." + SAVED_PLACEABLE_PREFIX + placeableName + "." + buildNumber
                : SAVED_PLACEABLE_PREFIX + placeableName + "." + buildNumber).Replace(' ', '_');
        }
    }
    private string timerGeneratingKey;
    /// <summary>
    /// The timer key carries no world prefix and keeps spaces; it is also cached in
    /// timerGeneratingKey.
    /// </summary>
    public string GetTimerGeneratingKey()
    {
        return (timerGeneratingKey =
            TIMER_PREFIX_GENERATING + placeableName + "." + buildNumber);
    }

    public string GetTimerUpgradeKey()
    {
        // Shares the generation prefix, but the ".upgrade." segment keeps this building's two
        // timers apart.
        return TIMER_PREFIX_GENERATING + placeableName + ".upgrade." + buildNumber;
    }

    public override float GetBuildingDuration()
    {
        // Initial construction uses the level 1 build time, with a 20-second default.
        if (!Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToBuildTime
            .ContainsKey(1)) return 20f;
        return Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToBuildTime[1];
    }

    public virtual bool CanGather()
    {
        return currentGeneratedAmount > 0;
    }

    public virtual void OnGather()
    {
        // Moves the whole stored amount to the player's items, then empties storage and persists
        // right away.
        Manager.Get<ItemManager>().playerItems.AddItem(generatedItem.itemName, currentGeneratedAmount,
            itemsNeededToWork.Length);
        currentGeneratedAmount = 0;
        Save();
    }

    public virtual void ProduceAll()
    {
        // Fills storage straight to capacity without using fuel or saving.
        currentGeneratedAmount = currentCapacity;
    }

    /// <summary>
    /// Turns all remaining fuel into output at once. Per generation tick an item burns
    /// GetPercentagePerSecond × timeToGenerate = 1/capacity, so each item's fill divided by that,
    /// rounded up, gives its ticks, and the ticks of all needed items are added together. Example:
    /// capacity 10 and fill 0.25 give 0.25 / 0.1 = 2.5, rounded to 3; with amountToGenerate 2 that
    /// adds 6, then clamped.
    /// </summary>
    public virtual void ProduceAllWithFuel()
    {
        if (!IsFueledUp()) return;
        int fuelTicks = 0;
        foreach (var itemNeeded in itemsNeededToWork)
        {
            fuelTicks += Mathf.CeilToInt(itemToCurrentFillValue[itemNeeded] /
                                               (GetPercentagePerSecond(itemNeeded) * timeToGenerate));
            itemToCurrentFillValue[itemNeeded] = 0f;
        }

        currentGeneratedAmount += fuelTicks * amountToGenerate;
    }

    public virtual void RefillAll()
    {
        // Sets every needed item to a full tank (1).
        foreach (var itemNeeded in itemsNeededToWork)
        {
            itemToCurrentFillValue[itemNeeded] = 1;
        }
    }

    public void SubscribeToGlobalTick()
    {
        // Each building subscribes separately to the one shared global tick timer.
        Manager.Get<TimerManager>().SubscribeToTimerFinished(PassiveResourceGeneratorsManager.GLOBAL_TICK_TIMER_KEY, OnGlobalTick);
    }

    public virtual void OnGlobalTick()
    {
        // A full, unfueled or upgrading building freezes its generation timer so it makes no
        // progress toward its next output.
        if (!IsGenerating())
        {
            Manager.Get<TimerManager>().FreezeTimer(GetTimerGeneratingKey());
            return;
        }
        Manager.Get<TimerManager>().UnfreezeTimer(GetTimerGeneratingKey());
        foreach (var itemNeeded in itemsNeededToWork)
        {
            // Drains the fuel for GLOBAL_TICK seconds at the per-second rate, then clamps so the
            // value never goes negative.
            itemToCurrentFillValue[itemNeeded] -= GetPercentagePerSecond(itemNeeded) * PassiveResourceGeneratorsManager.GLOBAL_TICK;
            itemToCurrentFillValue[itemNeeded] = Mathf.Clamp01(itemToCurrentFillValue[itemNeeded]);
        }
    }

    public virtual void TryToUpgrade()
    {
        // Does nothing while an upgrade timer still has time left; upgradeCost is neither checked
        // nor taken here.
        if (IsBeingUpgraded()) return;
        Manager.Get<TimerManager>().SetTimer(GetTimerUpgradeKey(), upgradeDuration);
        Manager.Get<TimerManager>().SubscribeToTimerFinishedOneShot(GetTimerUpgradeKey(), Upgrade);
        if (Manager.Contains<QuestManager>())
        {
            Manager.Get<QuestManager>().OnActionPerformed("upgrade." + placeableName.ToLower());
        }
    }

    public void UpgradeNow()
    {
        // Zero time left makes IsBeingUpgraded return false at once.
        Manager.Get<TimerManager>().SetTimer(GetTimerUpgradeKey(), 0);
    }

    public void Upgrade()
    {
        // A higher level changes capacity and the next upgrade's cost and duration; the manager is
        // told and the new level is saved.
        currentLevel += 1;
        Manager.Get<PassiveResourceGeneratorsManager>().PlaceableUpgraded(this);
        Save();
    }

    public virtual void SubscribeToTimer()
    {
        // Only creates the timer when none exists, so a timer that already exists keeps its
        // remaining time; the callback is subscribed either way.
        if (!Manager.Get<TimerManager>().TimerExists(GetTimerGeneratingKey()))
        {
            Manager.Get<TimerManager>().SetTimer(GetTimerGeneratingKey(), timeToGenerate);
        }

        Manager.Get<TimerManager>().SubscribeToTimerFinished(GetTimerGeneratingKey(), OnGenerationTick);
    }

    public virtual void Refuel(Item item)
    {
        // Adds one generation tick's worth of fuel, e.g. 0.1 for capacity 10; there is no clamp
        // here.
        itemToCurrentFillValue[item] += 1f / currentCapacity;
    }

    public virtual bool IsGenerating()
    {
        // Generation needs free storage, every fuel above zero and no running upgrade.
        return currentGeneratedAmount < currentCapacity && IsFueledUp() && !IsBeingUpgraded();
    }

    public virtual bool IsBeingUpgraded()
    {
        if (Manager.Get<TimerManager>().TimerExists(GetTimerUpgradeKey()) &&
            Manager.Get<TimerManager>().GetTimeLeft(GetTimerUpgradeKey()) > 0f)
        {
            return true;
        }

        return false;
    }

    public virtual float GetTimeLeftToUpgrade()
    {
        return Manager.Get<TimerManager>().GetTimeLeft(GetTimerUpgradeKey());
    }

    public virtual bool IsFueledUp()
    {
        // Returns true for an empty dictionary, i.e. a building that needs no fuel is always
        // fueled.
        bool fueled = true;
        foreach (var pair in itemToCurrentFillValue)
        {
            if (pair.Value <= 0f)
            {
                fueled = false;
            }
        }

        return fueled;
    }

    public virtual void OnGenerationTick()
    {
        // Output is added only while generating, but the timer always restarts and the manager is
        // always notified.
        if (IsGenerating())
        {
            currentGeneratedAmount += amountToGenerate;
        }

        Manager.Get<TimerManager>().SetTimer(GetTimerGeneratingKey(), timeToGenerate);
        Manager.Get<PassiveResourceGeneratorsManager>().TickIngame(this);
    }

    public float GetPercentagePerSecond(Item item)
    {
        // Gives the same rate for every item: a 1/capacity share per tick time, e.g. capacity 10
        // and a 30 s tick give 1/300 per second, so a full tank lasts 300 s.
        return (1f / currentCapacity) / timeToGenerate;
    }

    public virtual float GetSecondsToNextTick()
    {
        return Manager.Get<TimerManager>().GetTimeLeft(GetTimerGeneratingKey());
    }

    public virtual void LoadFromSaved()
    {
        // When nothing is saved, only PrepareDictionaries takes effect.
        string saved = WorldPlayerPrefs.get.GetString(saveKey, string.Empty);
        PrepareDictionaries();
        PlayerSavedResourceGeneratingPlaceable placeable = null;
        if (saved.IsNOTNullOrEmpty())
        {
            placeable = JsonConvert.DeserializeObject<PlayerSavedResourceGeneratingPlaceable>(saved);
            currentLevel = placeable.currentLevel;
            currentGeneratedAmount = placeable.currentGeneratedAmount;
            worldUsed = placeable.worldSaved;
            // Fill values are saved by item name; names the item container cannot resolve are
            // skipped.
            foreach (var pair in placeable.itemToCurrentFillValue)
            {
                var item = Manager.Get<ItemManager>().itemContrainer.GetItem(pair.Key);
                if (item != null)
                {
                    itemToCurrentFillValue[item] = pair.Value;
                }
            }

            buildNumber = placeable.buildNumber;
            // Splits the offline time into global ticks, e.g. 95 s with a 10 s tick gives 9.5, and
            // the loop below runs 10 times.
            float secondsPassed = (float) (Misc.GetTimeStampDouble() - placeable.timeSaved);
            float ticks = secondsPassed / PassiveResourceGeneratorsManager.GLOBAL_TICK;
            var risidue = Manager.Get<TimerManager>().GetTimeLeft(GetTimerGeneratingKey());
            // A generation timer with negative time left counts as one output still owed.
            int toGenerate = risidue < 0f ? 1 : 0;
            float toRemove = 0f;
            // Each simulated tick mirrors OnGlobalTick and sums generating time; every time the
            // sum reaches timeToGenerate, one output is counted and the sum restarts at 0.
            // currentGeneratedAmount is only raised after the loop.
            for (int i = 0; i < ticks; i++)
            {
                if (!IsGenerating())
                {
                    Manager.Get<TimerManager>().FreezeTimer(GetTimerGeneratingKey());
                    continue;    
                }
                Manager.Get<TimerManager>().UnfreezeTimer(GetTimerGeneratingKey());
                toRemove += PassiveResourceGeneratorsManager.GLOBAL_TICK;

                foreach (var itemNeeded in itemsNeededToWork)
                {
                    itemToCurrentFillValue[itemNeeded] -=
                        GetPercentagePerSecond(itemNeeded) * PassiveResourceGeneratorsManager.GLOBAL_TICK;
                    itemToCurrentFillValue[itemNeeded] = Mathf.Clamp01(itemToCurrentFillValue[itemNeeded]);
                }

                if (toRemove >= timeToGenerate)
                {
                    toGenerate += 1;
                    toRemove = 0;
                }
            }

            // Each counted output goes through the clamping setter, so the total stops at
            // capacity.
            for (int i = 0; i < toGenerate; i++)
            {
                currentGeneratedAmount += amountToGenerate;
            }

            if (placeable.beingUpgraded)
            {
                // The saved data does not keep the completion callback, so Upgrade is subscribed
                // again to the upgrade timer.
                Manager.Get<TimerManager>().SubscribeToTimerFinishedOneShot(GetTimerUpgradeKey(), Upgrade);
            }
        }

    }

    void TickItems()
    {
        foreach (var itemNeeded in itemsNeededToWork)
        {
            // Removes one generation tick's worth of fuel per needed item, without clamping.
            itemToCurrentFillValue[itemNeeded] -= (1f / currentCapacity);
        }
    }

    public void PrepareDictionaries()
    {
        // Only builds the dictionary when it is null, so fill values already present are kept.
        var config = Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName);
        var defaultConfig = Manager.Get<ModelManager>().generatorSettings.GetDefaultConfig();
        if (itemToCurrentFillValue == null)
        {
            itemToCurrentFillValue = new Dictionary<Item, float>();
            foreach (var itemNeeded in itemsNeededToWork)
            {
                itemToCurrentFillValue[itemNeeded] = 0;
            }
        }
    }

    /// <summary>
    /// JSON shape of a saved building; items are keyed by itemName, and timeSaved drives the
    /// offline catch-up.
    /// </summary>
    [System.Serializable]
    public class PlayerSavedResourceGeneratingPlaceable
    {
        public string placeableName;
        public int buildNumber;
        public int currentGeneratedAmount;
        public int currentCapacity;
        public int currentLevel;
        public Dictionary<string, float> itemToCurrentFillValue = new Dictionary<string, float>();
        public double timeSaved;
        public bool beingUpgraded;
        public string worldSaved;

        public PlayerSavedResourceGeneratingPlaceable()
        {
        }
    }

    public virtual void Save()
    {
        string saveString = JsonConvert.SerializeObject(GetSaveableGenerator());
        // Writes to WorldPlayerPrefs under saveKey and flushes at once.
        WorldPlayerPrefs.get.SetString(saveKey,
            saveString);
        WorldPlayerPrefs.get.Save();
    }

    public PlayerSavedResourceGeneratingPlaceable GetSaveableGenerator()
    {
        PlayerSavedResourceGeneratingPlaceable placeable;
        // Stamps the current time and whether an upgrade timer is still running.
        placeable = new PlayerSavedResourceGeneratingPlaceable()
        {
            placeableName = placeableName,
            buildNumber = buildNumber,
            currentGeneratedAmount = currentGeneratedAmount,
            currentCapacity = currentCapacity,
            timeSaved = Misc.GetTimeStampDouble(),
            currentLevel = currentLevel,
            beingUpgraded = IsBeingUpgraded(),
            worldSaved = worldUsed,
        };

        foreach (var pair in itemToCurrentFillValue)
        {
            placeable.itemToCurrentFillValue[pair.Key.itemName] = (pair.Value);
        }
        return placeable;
    }

    public override void RecalculateValues()
    {
        base.RecalculateValues();
        var config = Manager.Get<ModelManager>().generatorSettings;
        // The build cost is the level 1 cost, or -1 when none is configured.
        softCurrencyCost = !Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToCost.ContainsKey(1) ? -1 : Manager.Get<ModelManager>().generatorSettings.GetConfigForName(placeableName).levelToCost[1];
        maxPossibleNumber = -1;
    }

    public int AssignBuildNumber()
    {
        // The counter lives in PlayerPrefs rather than WorldPlayerPrefs and starts at 500, e.g.
        // the first call returns 500 and stores 501.
        buildNumber = GetLatestBuildNumber();
        PlayerPrefs.SetInt(BUILD_NUMBER_PREFIX + placeableName, buildNumber + 1);
        PlayerPrefs.Save();
        return buildNumber;
    }

    private int GetLatestBuildNumber()
    {
        return PlayerPrefs.GetInt(BUILD_NUMBER_PREFIX + placeableName, 500);
    }
}
