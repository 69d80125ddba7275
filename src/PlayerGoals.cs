/*
 * Keeps the player's gather goals and saves them as JSON in PlayerPrefs after changes. playerGoals
 * is the serialized list, and districtToGoal is a private index with one goal per district that
 * Initialize rebuilds. After loading, Init must run before any district lookup. Progress reports
 * go either to every goal or to one district's goal. A district's goal is created on demand from
 * that district's resources in the sector keeper.
 */
using Equipment;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerGoals
{
    public List<GoalGather> playerGoals;

    /// <summary>
    /// Json.NET does not write this private field, so Initialize rebuilds it from playerGoals.
    /// </summary>
    private Dictionary<int, GoalGather> districtToGoal;
    
    public PlayerGoals()
    {
        playerGoals = new List<GoalGather>();

        playerGoals.ForEach((GoalGather goal) =>
        { 
        });
    }

    /// <summary>
    /// Returns key used to store info in PlayerPrefs
    /// </summary>
    /// <returns></returns>
    public static string GetPrefsKey()
    {
        return "equipment.playergoals";
    }

    public static PlayerGoals Init()
    {
        var goals = Load(GetPrefsKey());
        goals.Initialize();
        return goals;
    }

    public void Initialize()
    {
        districtToGoal = new Dictionary<int, GoalGather>();

        playerGoals.ForEach(delegate (GoalGather goal)
            {
                // If two goals share a district, the later one in the list wins the index slot.
                districtToGoal[goal.GetDistrict()] = goal;
            }
        );
    }

    public void ReportGlobal(string item, int count)
    {
        playerGoals.ForEach(delegate (GoalGather goal)
        {
            goal.IncreaseProgress(item, count);
        }
        );
        Save();
    }

    public void ReportDistrict(int district, string item, int count)
    {
        // The first report for a district tries to create its goal. The second check is needed
        // because creation is skipped for an invalid goal, and then the report is dropped without
        // saving.
        if (!districtToGoal.ContainsKey(district))
        {
            TryToAddGatherGoal(district);
        }
        if (districtToGoal.ContainsKey(district))
        {
            districtToGoal[district].IncreaseProgress(item, count);
            Save();
        }
    }

    public void ClearProgress()
    {
        playerGoals.ForEach(delegate (GoalGather goal)
        {
            goal.ClearProgress();
        }
        );
        Save();
    }

    public GoalGather GetGoal(int district)
    {
        return districtToGoal.GetValue(district, null);
    }

    public GoalGather GetGatherGoal(int district, bool tryToCreate)
    {
        GoalGather goal = GetGoal(district);

        if (tryToCreate && goal == null)
        {
            TryToAddGatherGoal(district);
        }

        // Looked up again so that a goal created just above is returned. The result is still null
        // if creation failed.
        return GetGoal(district);
    }

    public void RemoveGoal(GoalGather goal, bool save)
    {
        RemoveGoal(goal.GetDistrict(), save);
    }

    /// <summary>
    /// Passing save as false lets callers remove several goals and save once.
    /// </summary>
    public void RemoveGoal(int district, bool save)
    {
        if (districtToGoal.ContainsKey(district))
        {
            playerGoals.Remove(districtToGoal[district]);
        }
        districtToGoal.Remove(district);
        if (save)
        {
            Save();
        }
    }

    public void AddGoal(int district, GoalGather value, bool replace)
    {
        // With replace set, an old goal for the district is dropped from the list. Without it, an
        // existing goal is kept and nothing is saved.
        if (replace)
        {
            if (districtToGoal.ContainsKey(district))
            {
                playerGoals.Remove(districtToGoal[district]);
            }
            playerGoals.Add(value);
            districtToGoal[district] = value;
        }
        else
        {
            if (districtToGoal.ContainsKey(district))
            {
                return;
            }
            playerGoals.Add(value);
            districtToGoal[district] = value;
        }
        Save();
    }

    public void RemoveFinishedGoals()
    {
        // FindAll returns a separate list, so removing from playerGoals inside the loop does not
        // disturb the iteration. The save happens once at the end.
        playerGoals.FindAll(goal => goal.IsFinished()).ForEach(delegate (GoalGather goal)
        {
            RemoveGoal(goal, false);
        }
        );
        Save();
    }

    public void TryToAddGatherGoal(int districtId)
    {
        if (districtToGoal.ContainsKey(districtId))
        {
            return;
        }

        var resources = WorldSupervisor.instance.sectorKeeper.GetDistrictResources(districtId);

        var goal = GoalGather.CreateGatherGoal(districtId, resources);

        // A goal that fails IsValid is discarded, and the district stays without a goal.
        if (!goal.IsValid())
        {
            return;
        }
        AddGoal(districtId, goal, false);
    }

    #region Persistency

    public void Save()
    {
        // Serializes the whole object. The key has no world prefix, so every world uses the same
        // stored goals.
        string json = JsonConvert.SerializeObject(this);
        PlayerPrefs.SetString(PlayerGoals.GetPrefsKey(), json);
    }

    public static PlayerGoals Load(string key)
    {
        var json = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(json))
        {
            // With no stored data, the result is an empty goal set.
            return new PlayerGoals();
        }
        var jsonObject = JsonConvert.DeserializeObject<PlayerGoals>(json);
        return jsonObject;
    }

    #endregion
}
