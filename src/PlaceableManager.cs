/*
 * Keeps the per-world catalogue of placeable objects: clones of possibleObjects whose saved state
 * comes from WorldPlayerPrefs. Their derived cost, value, limit and experience are recalculated
 * from model settings and the player level. Placing, spawning and removing world representations
 * update owned counts, construction timers and experience, and each of these saves at once. Save
 * keys combine the world name with the placeable name, spaces turned into underscores, or use a
 * fixed prefix when no WorldManager exists. A passive income controller is rebuilt on each load
 * and fed by the "passiveIncome" timer.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Common.Managers;

public class PlaceableManager : Common.Managers.Manager, Gameplay.IGameCallbacksListener {
    /// <summary>
    /// Used in save keys only when no WorldManager is present.
    /// </summary>
    public const string SAVED_PLACEABLE_PREFIX = "PlaceableObject.";

    /// <summary>
    /// When true, each placeable recalculates itself instead of using the shared settings formulas
    /// below.
    /// </summary>
    public bool useIndividualRecalculations = false;
    public List<PlaceableObject> possibleObjects = new List<PlaceableObject>();
    /// <summary>
    /// Tracked only so ObjectUpgraded can notify the in-game placeables of an upgraded type.
    /// </summary>
    private List<IngamePlaceable> ingamePlaceables = new List<IngamePlaceable>();

    private List<PlaceableObject> placeableObjects = new List<PlaceableObject>();
    private List<string> savedObjectsKeys = new List<string>();
    public PassiveIncomeController passiveIncome;

    public override void Init() {
        Common.Managers.Manager.Get<Gameplay.GameCallbacksManager>().RegisterListener(this);
        Common.Managers.Manager.Get<ExperienceManager>().onLevelUpCallbacks += RecalculateAllValues;
    }

    /// <summary>
    /// Rebuilds everything from scratch, so calling it again discards unsaved in-memory changes.
    /// </summary>
    public void LoadObjects() {
        placeableObjects = new List<PlaceableObject>();
        // The list is replaced, so the sorted cache must be dropped.
        sortedPlaceables = null;
        savedObjectsKeys = new List<string>();
        List<PlayerSavedPlaceable> playerSaved = new List<PlayerSavedPlaceable>();
        foreach (var possiblePlaceable in possibleObjects) {
            if (Common.Managers.Manager.Contains<WorldManager>()){
                // For world "Isle" and placeable "Big Farm", the key is
                // "Isle.PlaceableObject.Big_Farm".
                savedObjectsKeys.Add(Common.Managers.Manager.Get<WorldManager>().currentWorld.world.worldName + ".PlaceableObject." + possiblePlaceable.placeableName.Replace(' ', '_'));
            } else {
                savedObjectsKeys.Add(SAVED_PLACEABLE_PREFIX + possiblePlaceable.placeableName.Replace(' ', '_'));
            }
            var instantiatedPlaceable = Instantiate(possiblePlaceable);
            placeableObjects.Add(instantiatedPlaceable);
        }
        foreach (var key in savedObjectsKeys) {
            var saved = WorldPlayerPrefs.get.GetString(key, string.Empty);
            if (saved.IsNOTNullOrEmpty()) {
                var obj = JsonUtility.FromJson<PlayerSavedPlaceable>(saved);
                foreach (var placeable in placeableObjects) {
                    // Both names are normalised to underscores, and every placeable with that name
                    // receives the saved values.
                    if (placeable.placeableName.Replace(' ', '_').Equals(obj.placeableName.Replace(' ', '_'))) {
                        placeable.SetValuesFromSaved(obj);
                    }
                }
            }
        }
        // Runs after saved values are applied, since resourceValue depends on the saved
        // currentLevel.
        RecalculateAllValues();
        // The timer callback reads the passiveIncome field, so subscribing once is enough and
        // later loads' new controllers still receive it.
        bool firstLoad = passiveIncome == null;
        passiveIncome = new PassiveIncomeController(placeableObjects);
        if (firstLoad)
            Common.Managers.Manager.Get<TimerManager>().SubscribeToTimerFinished("passiveIncome", () =>  {
                passiveIncome.AddIncome();
            });
        passiveIncome.LoadIncome();
    }

    /// <summary>
    /// Uses the same key format as LoadObjects, so the two must change together.
    /// </summary>
    public void SaveObjects() {
        foreach (var placeable in placeableObjects) {
            var saved = JsonUtility.ToJson(placeable.GetSaveable());
            if (Common.Managers.Manager.Contains<WorldManager>()){
                WorldPlayerPrefs.get.SetString(Common.Managers.Manager.Get<WorldManager>().currentWorld.world.worldName + ".PlaceableObject." + placeable.placeableName.Replace(' ', '_'), saved);
            } else {
                WorldPlayerPrefs.get.SetString(SAVED_PLACEABLE_PREFIX + placeable.placeableName.Replace(' ', '_'), saved);
            }
        }
        passiveIncome.SaveIncome();
    }

    public void RecalculateAllValues(){
        foreach (var placeable in placeableObjects) {
            RecalculateValues(placeable);
        }
    }

    /// <summary>
    /// For example, cost A=10, level 3 and B=5 give ceil(35)=35. Max number A=1, B=1, level 2 and
    /// levelRequired 5 give ceil(-2), clamped to 0. Experience depends only on levelRequired, not
    /// on the player level.
    /// </summary>
    private void RecalculateValues(PlaceableObject placeable){
        if (useIndividualRecalculations){
            placeable.RecalculateValues();
            return;
        }
        PlaceableSettingsModule settings = Common.Managers.Manager.Get<ModelManager>().placeableSettings;
        placeable.softCurrencyCost = Mathf.CeilToInt(settings.GetCostAValue() * Common.Managers.Manager.Get<ExperienceManager>().level + settings.GetCostBValue());
        placeable.resourceValue = Mathf.CeilToInt(placeable.startResourceValue * (settings.GetResourceValueMultiplier() * placeable.currentLevel));
        placeable.maxPossibleNumber = Mathf.Clamp(Mathf.CeilToInt(settings.GetMaxNumberAValue() * (Common.Managers.Manager.Get<ExperienceManager>().level - placeable.levelRequired) + settings.GetMaxNumberBValue()), 0, int.MaxValue);
        placeable.expForBuilding = Mathf.CeilToInt(settings.GetExpAValue() * (placeable.levelRequired) + settings.GetExpBValue());
    }

    /* All placeables loaded for this world */
    public List<PlaceableObject> GetAllPlaceables(){
        return placeableObjects;
    }

    /// <summary>
    /// Cache built lazily; only LoadObjects clears it.
    /// </summary>
    private PlaceableObject[] sortedPlaceables;

    /* All placeables, ordered by required level */
    public PlaceableObject[] GetSortedPlaceables() {
        // Sorts placeableObjects in place, so GetAllPlaceables also returns this order. The second
        // sort already breaks level ties by name, giving level-then-name order.
        if (sortedPlaceables == null){
            sortedPlaceables = new PlaceableObject[placeableObjects.Count];
            placeableObjects.Sort(delegate (PlaceableObject x, PlaceableObject y) {
                return x.placeableName.CompareTo(y.placeableName);
            });
            placeableObjects.Sort(delegate (PlaceableObject x, PlaceableObject y) {
                if (x.levelRequired < y.levelRequired)
                    return -1;
                else if (x.levelRequired == y.levelRequired)
                    return x.placeableName.CompareTo(y.placeableName);
                else
                    return 1;
            });
            sortedPlaceables = placeableObjects.ToArray();
        }
        return sortedPlaceables;
    }

    /// <summary>
    /// Compares by reference and returns -1 when the placeable is not in the catalogue.
    /// </summary>
    public int GetPlaceableIndex(PlaceableObject placeable){
        var sorted = GetSortedPlaceables();
        for (int i = 0; i < sorted.Length; i++) {
            if (sorted[i] == placeable)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Keeps the level-then-name order and includes only placeables owned at least once.
    /// </summary>
    public List<PlaceableObject> GetBuiltPlaceables() {
        var sorted = GetSortedPlaceables();
        List<PlaceableObject> placeables = new List<PlaceableObject>();
        foreach (var item in sorted) {
            if (item.currentOwned > 0) {
                placeables.Add(item);
            }
        }
        return placeables;
    }

    public void AddPlaceable(IngamePlaceable placed){
        ingamePlaceables.Add(placed);
    }

    public void RemoveIngamePlaceable(IngamePlaceable placed) {
        ingamePlaceables.Remove(placed);
    }

    /// <summary>
    /// Returns the first placeable containing the representation, or null.
    /// </summary>
    public PlaceableObject GetByScriptable(WorldRepresentation scriptable) {
        foreach (var placeable in placeableObjects) {
            if (placeable.ContainsWorldRep(scriptable)) {
                return placeable;
            }
        }
        return null;
    }

    /// <summary>
    /// Exact name match, without the underscore normalisation used for save keys.
    /// </summary>
    public PlaceableObject GetByName(string placeableName) {
        foreach (var placeable in placeableObjects) {
            if (placeable.placeableName.Equals(placeableName)) {
                return placeable;
            }
        }
        return null;
    }

    public void ObjectUpgraded(PlaceableObject placeable){
        var removeFromList = new List<IngamePlaceable>();

        // Matches are collected first, because RemoveIngamePlaceable changes the list being
        // iterated.
        foreach (var ingameplaceable in ingamePlaceables) {
            if (ingameplaceable.placeable == placeable){
                removeFromList.Add(ingameplaceable);
            }
        }
        foreach (var ingameplaceable in removeFromList) {
            ingameplaceable.OnUpgrade();
            RemoveIngamePlaceable(ingameplaceable);
        }
    }

    /// <summary>
    /// Each placeable containing the representation is counted. For a construction site, its build
    /// timer starts and a notification is scheduled with the duration rounded up to whole units.
    /// </summary>
    public void ObjectPlaced(WorldRepresentation placed, bool constructionSite) {
        foreach (var placeable in placeableObjects) {
            if (placeable.ContainsWorldRep(placed)) {
                placeable.currentOwned++;
                if (constructionSite) {
                    Common.Managers.Manager.Get<TimerManager>().SetTimer(placeable.GetTimerKey(), placeable.GetBuildingDuration(), true, true);
                    NotificationKeeper.ScheduleBuildingNotification(placeable.GetTimerKey(), Mathf.CeilToInt(placeable.GetBuildingDuration()));
                }
            }
        }
        SaveObjects();
    }

    public void ObjectSpawned(WorldRepresentation placed){
        foreach (var placeable in placeableObjects) {
            if (placeable.ContainsWorldRep(placed)) {
                // Experience is awarded once per matching placeable.
                Common.Managers.Manager.Get<ExperienceManager>().IncreaseExperience(placeable.expForBuilding);
            }
        }
        SaveObjects();
    }

    public void ObjectRemoved(PlaceableObject placeable) {
        foreach (var item in placeableObjects) {
            if (item.Equals(placeable)) {
                item.currentOwned--;
                // Removing more than was owned leaves the count at 0.
                item.currentOwned = Mathf.Clamp(item.currentOwned, 0, int.MaxValue);
            }
        }
        SaveObjects();
    }

    public void OnObjectSkipButton(PlaceableObject placeable) {
        TimerManager timerManager = Common.Managers.Manager.Get<TimerManager>();
        var adRewards = Common.Managers.Manager.Get<ModelManager>().adRewardsSettings;
        // Subtracts the "buildingskip" ad reward value from the time left; for example, 120 minus
        // 60 gives 60. The timer and notification are then reset to that time.
        float newTime = timerManager.GetTimeLeft(placeable.GetTimerKey()) - adRewards.GetConfigForName("buildingskip").value;
        timerManager.SetTimer(placeable.GetTimerKey(), newTime, true, true);
        NotificationKeeper.ScheduleBuildingNotification(placeable.GetTimerKey(), Mathf.CeilToInt(newTime));
        new LowPolyStatSender.AdRequestStat (LowpolyAdReason.BUILDING_SKIP, 0);
    }

    /// <summary>
    /// Sums currentOwned times resourceValue per resource type; for example, owned counts 2 and 1
    /// with values 5 and 10 give 20.
    /// </summary>
    public Dictionary<ManagedResource, int> GetResourceValues() {
        var resourceValues = new Dictionary<ManagedResource, int>();
        foreach (var item in placeableObjects) {
            if (resourceValues.ContainsKey(item.resourceType)){
                resourceValues[item.resourceType] += item.currentOwned * item.resourceValue;
            } else {
                resourceValues[item.resourceType] = item.currentOwned * item.resourceValue;
            }
        }
        return resourceValues;
    }

    public void OnGameSavedFrequent() {
        SaveObjects();
    }

    public void OnGameSavedInfrequent() {
    }

    public void OnGameplayStarted() {
        LoadObjects();
    }

    public void OnGameplayRestarted() {
        LoadObjects();
    }
    public void OnGameplayFinishedWaiting() {
    }
}
