/*
 * ScriptableObject for a buildable item: its level, owned count, prerequisites, per-level world
 * models and upgrade items. Cost, resource value, maximum count and experience are recalculated
 * from the placeable settings and the player's experience level with linear a·x+b formulas. Config
 * lookups use the lowercased name. Only the level and owned count are saved, through
 * PlayerSavedPlaceable.
 */
using System.Collections.Generic;
using Common.Managers;
using Equipment;
using UnityEngine;

[CreateAssetMenu(fileName = "Placeable", menuName = "World/Building/Placeable", order = 1)]
public class PlaceableObject : ScriptableObject
{
    public const string TIMER_PREFIX = "timer.placeable.";

    public string placeableName;

    public ManagedResource resourceType;

    [HideInInspector]
    public int resourceValue;

    [HideInInspector]
    public int expForBuilding;

    [HideInInspector]
    public int softCurrencyCost;

    public List<Item> itemsUsedToUpgrade;

    public WorldRepresentation[] worldLevelRepresentations;

    public BaseStructure constructionSiteStructure;

    public Sprite placeableSprite;

    [HideInInspector]
    public int currentOwned;

    [HideInInspector]
    public int maxPossibleNumber;

    public List<PlaceableObject> requiredToBuild;

    public int maxLevel = 3;

    /// <summary>
    /// Levels are 1-based and index worldLevelRepresentations.
    /// </summary>
    [HideInInspector]
    private int _currentLevel = 1;

    public int startResourceValue => Manager.Get<ModelManager>().placeableSettings.GetPlaceableConfigForName(placeableName.ToLower()).startResourceValue;

    public int levelRequired => Manager.Get<ModelManager>().placeableSettings.GetPlaceableConfigForName(placeableName.ToLower()).levelRequired;

    public float buildingDuration => GetBuildingDuration();

    public int currentLevel
    {
        get
        {
            return _currentLevel;
        }
        set
        {
            // Clamped to 1 through the number of representations. With 3 of them, 5 becomes 3 and
            // 0 becomes 1.
            _currentLevel = Mathf.Clamp(value, 1, worldLevelRepresentations.Length);
        }
    }

    public void SetValuesFromSaved(PlayerSavedPlaceable saved)
    {
        // Goes through the property, so a saved level is clamped too.
        currentLevel = saved.currentLevel;
        currentOwned = saved.currentOwned;
    }

    public virtual float GetBuildingDuration()
    {
        return Manager.Get<ModelManager>().placeableSettings.GetPlaceableConfigForName(placeableName.ToLower()).buildingDuration;
    }

    public virtual bool CanBuild()
    {
        bool result = true;
        // Any prerequisite with zero owned blocks building. An empty list returns true.
        foreach (PlaceableObject item in requiredToBuild)
        {
            if (Manager.Get<PlaceableManager>().GetByName(item.placeableName).currentOwned == 0)
            {
                result = false;
            }
        }
        return result;
    }

    public PlayerSavedPlaceable GetSaveable()
    {
        PlayerSavedPlaceable playerSavedPlaceable = new PlayerSavedPlaceable();
        playerSavedPlaceable.placeableName = placeableName;
        playerSavedPlaceable.currentLevel = currentLevel;
        playerSavedPlaceable.currentOwned = currentOwned;
        return playerSavedPlaceable;
    }

    public virtual void Upgrade(float multiplier)
    {
        // The level rises until maxLevel, and the setter also caps it at the representation count.
        if (currentLevel != maxLevel)
        {
            currentLevel++;
            Manager.Get<PlaceableManager>().ObjectUpgraded(this);
            // Recalculates after the level change, so resourceValue and the others reflect the new
            // level.
            Manager.Get<PlaceableManager>().RecalculateAllValues();
        }
    }

    public List<PlaceableUpgradeCost> GetCostsForNextLevel()
    {
        List<PlaceableUpgradeCost> list = new List<PlaceableUpgradeCost>();
        foreach (Item item in itemsUsedToUpgrade)
        {
            PlaceableSettingsModule.ResourceConfig config = Manager.Get<ModelManager>().placeableSettings.GetResourceConfigForName(item.itemName);
            // cost = ceil(a·(level+1)+b). For example, a 2.5, b 1 at level 2 gives ceil(8.5) = 9.
            int cost = Mathf.CeilToInt(config.aValue * (currentLevel + 1) + config.bValue);
            PlaceableUpgradeCost upgradeCost = new PlaceableUpgradeCost();
            upgradeCost.cost = cost;
            upgradeCost.item = item;
            list.Add(upgradeCost);
        }
        return list;
    }

    public string GetTimerKey()
    {
        // Prefixed with the current world's name, so timers are kept per world.
        return Manager.Get<WorldManager>().currentWorld.world.worldName + ".timer.placeable." + placeableName;
    }

    public int GetPlaceableIndex()
    {
        return Manager.Get<PlaceableManager>().GetPlaceableIndex(this);
    }

    public bool ContainsWorldRep(WorldRepresentation toCheck)
    {
        for (int i = 0; i < worldLevelRepresentations.Length; i++)
        {
            if (worldLevelRepresentations[i].Equals(toCheck))
            {
                return true;
            }
            // Any representation whose name contains the placeable name, case-insensitive, also
            // matches. Because the check sits inside the loop, an empty array returns false.
            if (toCheck.name.ToLower().Contains(placeableName.ToLower()))
            {
                return true;
            }
        }
        return false;
    }

    public WorldRepresentation GetCurrentWorldRep()
    {
        if (worldLevelRepresentations.Length > 0)
        {
            // Level 1 maps to index 0.
            return worldLevelRepresentations[currentLevel - 1];
        }
        return null;
    }

    public virtual void RecalculateValues()
    {
        PlaceableSettingsModule placeableSettings = Manager.Get<ModelManager>().placeableSettings;
        // Cost grows with the player's experience level, not the placeable's level.
        softCurrencyCost = Mathf.CeilToInt(placeableSettings.GetCostAValue() * Manager.Get<ExperienceManager>().level + placeableSettings.GetCostBValue());
        // For example, start value 10 × multiplier 0.5 × level 3 gives 15.
        resourceValue = Mathf.CeilToInt(startResourceValue * (placeableSettings.GetResourceValueMultiplier() * currentLevel));
        // A negative result is clamped to 0. For example, a 0.5, player level 4, required 6 and b
        // 0 give ceil(-1) = -1, so 0.
        maxPossibleNumber = Mathf.Clamp(Mathf.CeilToInt(placeableSettings.GetMaxNumberAValue() * (Manager.Get<ExperienceManager>().level - levelRequired) + placeableSettings.GetMaxNumberBValue()), 0, int.MaxValue);
        // Experience depends only on levelRequired.
        expForBuilding = Mathf.CeilToInt(placeableSettings.GetExpAValue() * levelRequired + placeableSettings.GetExpBValue());
    }
}
