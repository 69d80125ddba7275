/*
 * The player's experience and level, kept in PlayerPrefs under a separate key for each world (like
 * the coins). Experience counts inside the current level; reaching experienceNeededToNextLevel
 * raises the level and carries the rest over. Placing buildings gives experience
 * (PlaceableManager.ObjectSpawned).
 */
using System;
using Common.Managers;
using UnityEngine;

public class ExperienceManager : Manager
{
    private const string PREFS_KEY_LEVEL = "experience.level";
    private const string PREFS_KEY_EXPERIENCE = "experience.value";

    // When true, buildings unlock by level (BuildingItem).
    public bool buildingsByLevel = true;

    // Experience needed for the next level: experiencePerLevelA * level + experiencePerLevelB.
    public int experiencePerLevelA = 100;
    public int experiencePerLevelB = 0;

    public static event Action<int, int> onExpIncrease;//amount, current experience
    public Action onLevelUpCallbacks;

    string WorldPrefix
    {
        get
        {
            if (Manager.Contains<WorldManager>())
            {
                return Manager.Get<WorldManager>().currentWorld.world.worldName;
            }
            return string.Empty;
        }
    }

    public int level
    {
        get
        {
            return PlayerPrefs.GetInt(WorldPrefix + PREFS_KEY_LEVEL, 1);
        }
        private set
        {
            PlayerPrefs.SetInt(WorldPrefix + PREFS_KEY_LEVEL, value);
        }
    }

    public int currentExperience
    {
        get
        {
            return PlayerPrefs.GetInt(WorldPrefix + PREFS_KEY_EXPERIENCE, 0);
        }
        private set
        {
            PlayerPrefs.SetInt(WorldPrefix + PREFS_KEY_EXPERIENCE, value);
        }
    }

    public int experienceNeededToNextLevel
    {
        get
        {
            return Mathf.Max(1, experiencePerLevelA * level + experiencePerLevelB);
        }
    }

    public void IncreaseExperience(int amount)
    {
        if (amount <= 0)
        {
            return;
        }
        int experience = currentExperience + amount;
        bool levelUp = false;
        while (experience >= experienceNeededToNextLevel)
        {
            experience -= experienceNeededToNextLevel;
            level += 1;
            levelUp = true;
        }
        currentExperience = experience;
        PlayerPrefs.Save();
        if (levelUp && onLevelUpCallbacks != null)
        {
            onLevelUpCallbacks();
        }
        if (onExpIncrease != null)
        {
            onExpIncrease(amount, currentExperience);
        }
    }
}
