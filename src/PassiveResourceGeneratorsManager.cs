/*
 * Tracks resource-generating placeables, identified by placeable name plus build number, and the
 * in-game structures that show them. Several structures can resolve to one placeable instance.
 * Saved placeables are restored lazily, on the first lookup or when gameplay starts or restarts.
 * Their save keys are read from a JSON list, split into world, name and build number, and each
 * instance then reloads its own state. Frequent game saves write every placeable and the key list
 * back. Production ticks and representation changes are forwarded from a placeable to each
 * structure that resolves to it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json;

public class PassiveResourceGeneratorsManager : Common.Managers.Manager, Gameplay.IGameCallbacksListener {

    public const string SAVED_KEY_LIST_KEY = "Placeable.Generating.List.Key";
    public const string SAVED_PLACEABLE_PREFIX = "PlaceableObject.Generating.";
    public const string GLOBAL_TICK_TIMER_KEY = "PlaceableObject.Generating.Global.Tick.Timer";

    /// <summary>
    /// Interval handed to TimerManager for the shared tick timer, which is re-armed each time it
    /// finishes.
    /// </summary>
    public const float GLOBAL_TICK = 0.2f;

    public Sprite[] spriteForCategory;
    public GameObject ingameBuildingNotificationPrefab;

    public List<ResourceGeneratingPlaceable> generatingPlaceables = new List<ResourceGeneratingPlaceable>();
    private List<IngameResourceGeneratingStructure> ingameGenerators = new List<IngameResourceGeneratingStructure>();

    [SerializeField]
    private List<string> savedObjectsKeys = new List<string>();
    /// <summary>
    /// Set by LoadObjects, so loading and the timer setup happen once per manager.
    /// </summary>
    private bool loaded = false;

    public override void Init() {
        // Level-ups call RecalculateAllValues, which does no work in this class.
        Common.Managers.Manager.Get<Gameplay.GameCallbacksManager>().RegisterListener(this);
        Common.Managers.Manager.Get<ExperienceManager>().onLevelUpCallbacks += RecalculateAllValues;
    }

    /// <summary>
    /// Attaches the structure to the tracked placeable with the same name and build number, or
    /// creates one. A build number of -1 means none is assigned yet, and the new placeable assigns
    /// one.
    /// </summary>
    public void AddPlaceable(IngameResourceGeneratingStructure placed) {
        int buildNum = placed.GetBuildNumber();
        var result = GetByNameAndBuildNumber(placed.generatingPlaceable.placeableName, buildNum);
        if (result != null){
            placed.SetPlaceable(result);
        } else {
            // A clone of the structure's template, so each build number gets its own instance.
            var resPlac = Instantiate(placed.generatingPlaceable);
            if (buildNum == -1){
                buildNum = resPlac.AssignBuildNumber();
            } else {
                resPlac.buildNumber = buildNum;
            }
            // The build number is set before loading and subscribing, in the same order
            // LoadObjects uses.
            resPlac.LoadFromSaved();
            resPlac.SubscribeToTimer();
            resPlac.SubscribeToGlobalTick();
            generatingPlaceables.Add(resPlac);
            placed.SetPlaceable(resPlac);
        }
        // Writes back the build number, including one that was just assigned.
        placed.SetBuildNumber(buildNum);
        ingameGenerators.Add(placed);
	}

    /// <summary>
    /// If several structures resolve to the upgraded placeable, only the last one found gets
    /// OnUpgrade.
    /// </summary>
    public void PlaceableUpgraded(ResourceGeneratingPlaceable upgraded){
        IngameResourceGeneratingStructure toRemove = null;
        foreach (var structure in ingameGenerators) {
            var test = GetByNameAndBuildNumber(structure.generatingPlaceable.placeableName, structure.generatingPlaceable.buildNumber);
            if (test.Equals(upgraded)){
                toRemove = structure;
            }
        }
        if (toRemove != null){
            toRemove.OnUpgrade();
        }
    }

    /// <summary>
    /// Linear search after ensuring saved data is loaded; returns null when nothing matches.
    /// </summary>
    public ResourceGeneratingPlaceable GetByNameAndBuildNumber(string name, int buildNo){
        if (!loaded){
            LoadObjects();
        }
        foreach (var placeable in generatingPlaceables) {
            if (placeable.placeableName.Equals(name) && placeable.buildNumber == buildNo){
                return placeable;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on name only, ignoring build number, and returns the first match's itemsNeededToWork
    /// count, or 0 if none.
    /// </summary>
    public int GetDepth(Equipment.Item item){
        if (!loaded){
            LoadObjects();
        }
        foreach (var placeable in generatingPlaceables) {
            if (placeable.placeableName.Equals(item.itemName)){
                return placeable.itemsNeededToWork.Length;
            }
        }
        return 0;
    }

    /// <summary>
    /// Drops both the placeable and the structure; other structures that share the placeable stay
    /// in ingameGenerators.
    /// </summary>
    public void RemoveIngamePlaceable(IngameResourceGeneratingStructure placed) {
        var placeable = placed.generatingPlaceable;
        generatingPlaceables.Remove(placeable);
        ingameGenerators.Remove(placed);
    }

    /// <summary>
    /// Drops only the structure; the placeable stays tracked and keeps being saved.
    /// </summary>
    public void RemoveIngameFromList(IngameResourceGeneratingStructure placed){
        ingameGenerators.Remove(placed);
    }

    /// <summary>
    /// Every structure resolving to the ticked placeable gets OnProductionTick.
    /// </summary>
    public void TickIngame(ResourceGeneratingPlaceable ticked){
        foreach (var placed in ingameGenerators) {
            var test = GetByNameAndBuildNumber(placed.generatingPlaceable.placeableName, placed.generatingPlaceable.buildNumber);
            if (test.Equals(ticked)){
                placed.OnProductionTick();
            }
        }
    }

    /// <summary>
    /// Only IngameFarmingField structures are notified; others are skipped.
    /// </summary>
    public void OnRepresentationChangedCallback(GrowingResourceGenerator ticked){
        foreach (var placed in ingameGenerators) {
            var asFarmingField = placed as IngameFarmingField;
            var test = GetByNameAndBuildNumber(placed.generatingPlaceable.placeableName, placed.generatingPlaceable.buildNumber);
            if (asFarmingField != null && test.Equals(ticked)){
                asFarmingField.OnDecorationsChanged();
            }
        }
    }

    public void LoadObjects(){
        if (loaded) return;
        // A JSON array of the placeables' save keys, written by SaveObjects.
        var saved = WorldPlayerPrefs.get.GetString(SAVED_KEY_LIST_KEY, string.Empty);
        // The finish callback sets the timer again, so it keeps firing every GLOBAL_TICK.
        Common.Managers.Manager.Get<TimerManager>().SetTimer(GLOBAL_TICK_TIMER_KEY, GLOBAL_TICK, false, false);
        Common.Managers.Manager.Get<TimerManager>().SubscribeToTimerFinished(GLOBAL_TICK_TIMER_KEY, () =>  {
            Common.Managers.Manager.Get<TimerManager>().SetTimer(GLOBAL_TICK_TIMER_KEY, GLOBAL_TICK, false, false);
        });
        if (saved.IsNOTNullOrEmpty()) {
            savedObjectsKeys = JsonConvert.DeserializeObject<List<string>>(saved);
            foreach (var key in savedObjectsKeys) {
                // Underscores become spaces before splitting on dots. For example, with a
                // WorldManager present, a key a.b.c.Wheat_Field.2 gives the name "Wheat Field" and
                // build number 2. Without a WorldManager, the name and number come one position
                // earlier.
                var spacedKey = key.Replace('_', ' ');
                var splits = spacedKey.Split('.');
                var name = !Common.Managers.Manager.Contains<WorldManager>() ? splits[2] : splits[3];

                var possiblePlaceable = Common.Managers.Manager.Get<PlaceableManager>().GetByName(name);
                // Clones PlaceableManager's loaded entry with that name, so PlaceableManager must
                // be loaded first.
                var newOne = Instantiate(possiblePlaceable) as ResourceGeneratingPlaceable;
                newOne.worldUsed = splits[0];
                // Passes -1 as the ToInt argument, the same value AddPlaceable treats as
                // unassigned.
                newOne.buildNumber = !Common.Managers.Manager.Contains<WorldManager>() ? splits[3].ToInt(-1) : splits[4].ToInt(-1);
                newOne.LoadFromSaved();
                newOne.SubscribeToTimer();
                newOne.SubscribeToGlobalTick();
                generatingPlaceables.Add(newOne);
            }
        }
        // Set even when nothing was saved, so later calls, including gameplay restarts, return
        // early.
        loaded = true;
    }

    /// <summary>
    /// The key list is rebuilt from the currently tracked placeables, so removed ones drop out;
    /// each placeable's Save writes its own entry.
    /// </summary>
    public void SaveObjects() {
         savedObjectsKeys = new List<string>();
        foreach (var placeable in generatingPlaceables) {
            placeable.Save();
            savedObjectsKeys.Add(placeable.saveKey);
        }
        {
            var saved = JsonConvert.SerializeObject(savedObjectsKeys);
            WorldPlayerPrefs.get.SetString(SAVED_KEY_LIST_KEY, saved);
            WorldPlayerPrefs.get.Save();
        }
    }

    public List<ResourceGeneratingPlaceable> GetPlaceablesForWorld(string world){
        var list = new List<ResourceGeneratingPlaceable>();
        foreach (var placeable in generatingPlaceables) {
            if (placeable.worldUsed.Equals(world)){
                list.Add(placeable);
            }
        }
        return list;
    }

    /// <summary>
    /// Indexes the sprite array by enum value and returns null past its end; for example, three
    /// sprites and type value 3 give null.
    /// </summary>
    public Sprite GetSpriteForCategory(PlaceableTypes type){
        return spriteForCategory.Length > ((int)type) ? spriteForCategory[((int)type)] : null;
    }

    /// <summary>
    /// Only placeables already tracked here; GetBuildablePlaceablesForCategory instead uses
    /// PlaceableManager's full catalogue.
    /// </summary>
    public List<ResourceGeneratingPlaceable> GetBuiltPlaceablesForCategory(PlaceableTypes type){
        List<ResourceGeneratingPlaceable> list = new List<ResourceGeneratingPlaceable>();
        foreach (var placeable in generatingPlaceables) {
            if (placeable.placeableType == type){
                list.Add(placeable);
            }
        }
        return list;
    }

    public List<ResourceGeneratingPlaceable> GetBuildablePlaceablesForCategory(PlaceableTypes type){
        var buildable = Common.Managers.Manager.Get<PlaceableManager>().GetAllPlaceables();
        List<ResourceGeneratingPlaceable> generating = new List<ResourceGeneratingPlaceable>();
        foreach (var go in buildable) {
            var grp = go as ResourceGeneratingPlaceable;
            if (grp != null) generating.Add(grp);
        }
        List<ResourceGeneratingPlaceable> filteredList = new List<ResourceGeneratingPlaceable>();
        foreach (var placeable in generating) {
            if (placeable.placeableType == type){
                filteredList.Add(placeable);
            }
        }
        return filteredList;
    }

    /// <summary>
    /// Invoked on every level-up; performs no work here.
    /// </summary>
    public void RecalculateAllValues(){
    }

    public void OnGameplayRestarted(){
        LoadObjects();
    }


    public void OnGameplayStarted(){
        LoadObjects();
    }

    public void OnGameSavedFrequent() {
        SaveObjects();
    }

    public void OnGameSavedInfrequent() {
    }

    public void OnGameplayFinishedWaiting() {
    }
}
