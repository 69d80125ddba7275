/*
 * Holds the pool of possible quests, builds a goal for each one, and saves the pool as JSON in
 * WorldPlayerPrefs. Random picks avoid repeating the previous pick, whose index is kept in
 * PlayerPrefs so that it survives between sessions.
 */
using System.Collections.Generic;
using Common.Managers;
using Equipment;
using UnityEngine;

public class QuestRandomizer : MonoBehaviour
{
    public const string PREFS_KEY = "quests.randomizer.list";
    public List<Quest> possibleQuests;

    /// <summary>
    /// Returns -1 until a quest has been picked. Every set writes to disk at once.
    /// </summary>
    private int lastQuestIndex
    {
        get { return PlayerPrefs.GetInt("quests.randomizer.index", -1); }
        set
        {
            PlayerPrefs.SetInt("quests.randomizer.index", value);
            PlayerPrefs.Save();
        }
    }

    public void Initialize()
    {
        // A saved list, when present, replaces the pool before the goals are built, as the goal
        // field is not serialized.
        LoadQuests();

        foreach (var quest in possibleQuests)
            quest.goal = GetGoal(quest);
    }

    public void SaveQuests()
    {
        var json = JsonUtility.ToJson(new QuestManager.QuestList(possibleQuests));
        WorldPlayerPrefs.get.SetString(PREFS_KEY, json);
        WorldPlayerPrefs.get.Save();
    }

    public void LoadQuests()
    {
        var json = WorldPlayerPrefs.get.GetString(PREFS_KEY, string.Empty);
        // With nothing saved, the inspector list stays as it is.
        if (json.IsNOTNullOrEmpty())
            possibleQuests = JsonUtility.FromJson<QuestManager.QuestList>(json).questList;
    }

    public AbstractGoal GetGoal(Quest quest)
    {
        // Gather quests become GoalCollect goals that pair the item at index i with
        // numberOfItemsRequired[i], so that list needs at least as many entries as itemsRequired.
        // Unknown types get an empty GoalCollect.
        quest.UpdateItemList();
        switch (quest.goalType)
        {
            case GoalType.Gather:
                var itemEntries = new List<SimpleEntry>();
                for (var i = 0; i < quest.itemsRequired.Count; i++)
                    itemEntries.Add(new SimpleEntry(quest.itemsRequired[i].itemName, quest.numberOfItemsRequired[i]));
                return new GoalCollect(itemEntries);
            case GoalType.Action:
                return new GoalAction(quest.actionRequired);
            default:
                return new GoalCollect();
        }
    }


    /// <summary>
    /// Rerolls until the pick differs from the last index; with one quest, the repeat is accepted.
    /// An empty pool throws.
    /// </summary>
    public Quest GetNextRandomQuest()
    {
        if (lastQuestIndex >= 0)
        {
            var retIndex = Random.Range(0, possibleQuests.Count);
            while (retIndex == lastQuestIndex && possibleQuests.Count > 1)
                retIndex = Random.Range(0, possibleQuests.Count);
            lastQuestIndex = retIndex;
            return possibleQuests[retIndex];
        }

        var ret = Random.Range(0, possibleQuests.Count);
        lastQuestIndex = ret;
        return possibleQuests[ret];
    }
}
