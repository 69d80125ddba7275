/*
 * Runs the quest cycle: a scripted queue of starting quests is handed out first, then quests come
 * from the randomizer. CheckForQuests shows the start dialogue when no quest is active, or the
 * finish dialogue when it is done. Item pickups and actions are delayed through coroutines before
 * they refresh progress. Closing the finish dialogue runs the quest's completion and reward and
 * clears it, so the next check pulls a new quest. The queue and the current quest are saved as
 * JSON in WorldPlayerPrefs after each change, and their goals are rebuilt by the randomizer on
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using Gameplay;
using Common.Managers;
using Menu;
using Equipment;

using System.Linq;

public class QuestManager : Manager, IGameCallbacksListener
{
    public const string PREFS_KEY_QUEUE = "quests.saved.initial.queue";
    public const string PREFS_KEY_QUEST = "quests.saved.current.quest";

    public UnityEvent OnQuestAccepted;
    public UnityEvent onQuestUpdated = new UnityEvent();

    [HideInInspector]
    public Quest currentQuest;
    public Queue<Quest> initialQuestQueue;
    public List<Quest> initialQuests;

    public List<QuestGiver> questGivers = new List<QuestGiver>();

    public QuestRandomizer questRandomizer;

    bool queueInitialized;

    IEnumerator collectCoroutine;

    /// <summary>
    /// Registers for game callbacks, then restores any saved quests before the randomizer is
    /// initialized. The current quest is cleared first so that a world with no saved quest starts
    /// with none.
    /// </summary>
    public override void Init()
    {
        Manager.Get<GameCallbacksManager>().RegisterListener(this);
        currentQuest = null;
        LoadQuests();
        questRandomizer.Initialize();
    }

    /// <summary>
    /// Runs its body once per session, guarded by queueInitialized. Rewards are written to
    /// initialQuests by index; a queue restored from saved JSON holds separate deserialized
    /// objects, which keep their saved rewards. A new queue is built only when none was loaded,
    /// which is the case for a fresh world.
    /// </summary>
    public void GetInitialQuestQueue()
    {
        if (queueInitialized)
        {
            return;
        }

        var list = Manager.Get<ModelManager>().farmSettings.GetQuestRewardsList();
        for (int i = 0; i < list.Count; i++)
        {
            initialQuests[i].softCurrencyReward = list[i];
        }

        if (initialQuestQueue == null)
        {
            initialQuestQueue = new Queue<Quest>();
            for (int i = 0; i < initialQuests.Count; i++)
            {
                initialQuestQueue.Enqueue(initialQuests[i]);
            }
            currentQuest = null;
        }

        // Every queued quest gets a freshly built goal, whether it was just queued or loaded.
        foreach (var item in initialQuestQueue)
        {
            item.goal = questRandomizer.GetGoal(item);
        }

        queueInitialized = true;

        SaveQuests();
    }

    /// <summary>
    /// While a quest dialogue is already showing, nothing is done, so the same dialogue is never
    /// stacked twice.
    /// </summary>
    public void CheckForQuests()
    {
        if (Manager.Get<StateMachineManager>().IsCurrentStateA<QuestState>())
        {
            return;
        }

        if (IsCurrentQuestNull())
        {
            currentQuest = GetNextQuest();
            ShowCurrentQuestStart();
            SaveQuests();
        }

        else if (currentQuest.IsFinished())
        {
            ShowCurrentQuestFinish(currentQuest.softCurrencyReward);
            SaveQuests();
        }
    }
    /// <summary>
    /// Schedules the parameterless overload to run after the given number of seconds.
    /// </summary>
    public void UpdateCurrentQuest(float time)
    {
        this.Invoke(UpdateCurrentQuest, time);
    }
    public void UpdateCurrentQuest()
    {
        if (Manager.Get<StateMachineManager>().IsCurrentStateA<QuestState>())
        {
            return;
        }

        if (IsCurrentQuestNull())
        {
            return;
        }

        // Collect goals are refreshed from the player's current item counts, not from pickup
        // events, so items owned before the quest started also count.
        if (currentQuest.goalType == GoalType.Collect)
        {
            GoalCollect goal = currentQuest.goal as GoalCollect;
            foreach (var item in goal.neededItems.Keys)
            {
                goal.TryToUpdate(item, Manager.Get<ItemManager>().playerItems.ItemCount(item));
            }
        }

        if (currentQuest.IsFinished())
        {
            ShowCurrentQuestFinish(currentQuest.softCurrencyReward);
            SaveQuests();
        }

        onQuestUpdated.Invoke();
    }
    /// <summary>
    /// Does nothing until the initial queue is set up. Restarting the coroutine collapses a burst
    /// of pickups into one refresh, 0.2 real seconds after the last one.
    /// </summary>
    public void OnItemCollected(string itemId)
    {
        if (!queueInitialized)
        {
            return;
        }

        if (collectCoroutine != null)
        {
            StopCoroutine(collectCoroutine);
        }

        collectCoroutine = WaitAndCollect(itemId);
        StartCoroutine(collectCoroutine);
    }
    IEnumerator WaitAndCollect(string itemId)
    {
        yield
        return new WaitForSecondsRealtime(0.2f);

        UpdateCurrentQuest();

        if (IsCurrentQuestNull())
        {
            yield break;
        }

        if (currentQuest.goalType == GoalType.Collect)
        {
            (currentQuest.goal as GoalCollect).TryToUpdate(itemId, Manager.Get<ItemManager>().playerItems.ItemCount(itemId));
        }
    }
    /// <summary>
    /// Unlike pickups, each action starts its own 3-second coroutine, so none are dropped.
    /// </summary>
    public void OnActionPerformed(string action)
    {
        StartCoroutine(WaitAndPerform(action));
    }
    IEnumerator WaitAndPerform(string action)
    {
        yield
        return new WaitForSecondsRealtime(3);

        UpdateCurrentQuest();

        if (IsCurrentQuestNull())
        {
            yield break;
        }

        // Only action goals take the action string; the second refresh then checks whether this
        // action finished the quest.
        if (currentQuest.goalType == GoalType.Action)
        {
            (currentQuest.goal as GoalAction).TryToUpdate(action);
        }
        UpdateCurrentQuest();
    }
    public void ShowCurrentQuestStart(bool accept = true)
    {
        string text = string.Empty;

        if (currentQuest.isRandomized)
        {
            text = string.Format(
                Manager.Get<TranslationsManager>().GetText(currentQuest.startLineTranslationKey, "I need {1} x {0} for my farm"),
                currentQuest.numberOfItemsRequired[0],
                currentQuest.itemsRequired[0].GetName()
            );
        }
        else
        {
            // For scripted quests the key is also its own fallback, so a missing translation shows
            // the raw key.
            text = Manager.Get<TranslationsManager>()
                .GetText(currentQuest.startLineTranslationKey, currentQuest.startLineTranslationKey);
        }

        Manager
            .Get<StateMachineManager>()
            .PushState<QuestState>(
                new QuestStateStartParameter()
                {
                    onOkButton = () =>
                    {
                        Manager.Get<StateMachineManager>().PopState();
                        // Progress is refreshed half a second after the dialogue is closed, once
                        // QuestState is gone and the refresh is no longer skipped.
                        UpdateCurrentQuest(0.5f);
                        if (accept)
                        {
                            OnQuestAccepted.Invoke();
                        }
                    },
                    questGiverPortrait = GetQuestGiver(currentQuest.questGiverName).portraitPrefab,
                    dialogueText = text
                }
            );
    }

    public void ShowCurrentQuestFinish(int goldReceived)
    {
        new LowPolyStatSender.QuestStat("finished", !currentQuest.isRandomized, goldReceived);

        string text = string.Empty;

        if (currentQuest.isRandomized)
        {
            text = string.Format(
                Manager.Get<TranslationsManager>().GetText(currentQuest.endLineTranslationKey, "Thanks for the {0}"),
                currentQuest.itemsRequired[0].GetName()
            );
        }
        else
        {
            text = Manager.Get<TranslationsManager>().GetText(currentQuest.endLineTranslationKey, currentQuest.endLineTranslationKey);
        }

        // Checked before the dialogue is pushed, while the state below it is still the current
        // one.
        bool useEffect = !Manager.Get<StateMachineManager>().IsCurrentStateA<MapState>();

        Manager
            .Get<StateMachineManager>()
            .PushState<QuestState>(
                new QuestStateStartParameter()
                {
                    onOkButton = () =>
                    {
                        // The goldReceived value only goes to the stat; the coins come from
                        // OnReward. Clearing currentQuest here is what lets the next
                        // CheckForQuests hand out a new quest.
                        currentQuest.OnComplete();
                        currentQuest.OnReward();
                        currentQuest = null;
                        SaveQuests();

                        Manager.Get<StateMachineManager>().PopState();

                        onQuestUpdated.Invoke();
                    },
                    questGiverPortrait = GetQuestGiver(currentQuest.questGiverName).portraitPrefab,
                    dialogueText = text,
                    useEffect = useEffect,
                    showPopup = true
                }
            );
    }

    /// <summary>
    /// Completes the goal directly, then follows the same finish path that UpdateCurrentQuest uses.
    /// </summary>
    public void ForceQuestFinish()
    {
        if (IsCurrentQuestNull())
        {
            return;
        }

        currentQuest.goal.ForceCompleteGoal();

        if (currentQuest.IsFinished())
        {
            ShowCurrentQuestFinish(currentQuest.softCurrencyReward);
            SaveQuests();
        }

        onQuestUpdated.Invoke();
    }
    /// <summary>
    /// Scripted quests are taken from the queue while any remain; after that, every quest is a new
    /// random one marked isRandomized.
    /// </summary>
    Quest GetNextQuest()
    {
        if (initialQuestQueue != null && initialQuestQueue.Count > 0 && initialQuestQueue.Peek() != null)
        {
            new LowPolyStatSender.QuestStat("received", true, 0);
            return initialQuestQueue.Dequeue();
        }
        else
        {
            new LowPolyStatSender.QuestStat("received", false, 0);
            Quest q = questRandomizer.GetNextRandomQuest();
            q.isRandomized = true;
            q.goal = questRandomizer.GetGoal(q);
            return q;
        }
    }
    public void SaveQuests()
    {
        string jsonQuestList;
        // A missing queue is stored as an empty string, which LoadQuests treats as nothing to
        // restore; an empty one is kept, so a finished scripted queue stays finished.
        if (initialQuestQueue != null)
        {
            jsonQuestList = JsonUtility.ToJson(new QuestList(initialQuestQueue));
            WorldPlayerPrefs.get.SetString(PREFS_KEY_QUEUE, jsonQuestList);
        }
        else
        {
            WorldPlayerPrefs.get.SetString(PREFS_KEY_QUEUE, string.Empty);
        }

        string jsonQuest = JsonUtility.ToJson(currentQuest);
        WorldPlayerPrefs.get.SetString(PREFS_KEY_QUEST, jsonQuest);

        questRandomizer.SaveQuests();

        WorldPlayerPrefs.get.Save();
    }
    /// <summary>
    /// The goal of each loaded quest is rebuilt with GetGoal rather than taken from the JSON. An
    /// empty saved value leaves the existing queue or current quest untouched.
    /// </summary>
    public void LoadQuests()
    {
        string jsonQuestList = WorldPlayerPrefs.get.GetString(PREFS_KEY_QUEUE, string.Empty);
        if (jsonQuestList.IsNOTNullOrEmpty())
        {
            QuestList questList = JsonUtility.FromJson<QuestList>(jsonQuestList);
            initialQuestQueue = new Queue<Quest>();
            for (int i = 0; i < questList.questList.Count; i++)
            {
                questList.questList[i].goal = questRandomizer.GetGoal(questList.questList[i]);
                initialQuestQueue.Enqueue(questList.questList[i]);
            }
        }

        string jsonQuest = WorldPlayerPrefs.get.GetString(PREFS_KEY_QUEST, string.Empty);
        if (jsonQuest.IsNOTNullOrEmpty())
        {
            currentQuest = JsonUtility.FromJson<Quest>(jsonQuest);
            currentQuest.goal = questRandomizer.GetGoal(currentQuest);
        }
    }

    public void OnGameSavedFrequent()
    {
    }

    public void OnGameSavedInfrequent()
    {
    }

    public void OnGameplayStarted()
    {
        LoadQuests();
        GetInitialQuestQueue();
    }

    public void OnGameplayRestarted()
    {
        // Another world: its own queue and quests are read again from its store.
        initialQuestQueue = null;
        queueInitialized = false;
        Init();
        GetInitialQuestQueue();
        onQuestUpdated.Invoke();
    }

    public void OnGameplayFinishedWaiting()
    {
    }

    public QuestGiver GetQuestGiver(string name)
    {
        foreach (var item in questGivers)
        {
            if (item.questGiverName.Equals(name))
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Treats a quest as absent when its required items (collect) or action (action) are missing,
    /// which covers restored quests with no real content. Other goal types count as present.
    /// </summary>
    public bool IsCurrentQuestNull()
    {
        bool isNull = false;
        if (currentQuest == null)
        {
            return true;
        }

        if (currentQuest.goalType == GoalType.Collect)
        {
            isNull = currentQuest.itemsRequired == null;
        }
        else if (currentQuest.goalType == GoalType.Action)
        {
            isNull = currentQuest.actionRequired.IsNullOrEmpty();
        }

        return isNull;
    }

    /// <summary>
    /// Wraps the quests in an object because JsonUtility cannot serialize a bare list or queue at
    /// the top level.
    /// </summary>
    [Serializable]
    public class QuestList
    {
        public List<Quest> questList = new List<Quest>();

        public QuestList(Queue<Quest> questQ)
        {
            this.questList = questQ.ToList();
        }
        public QuestList(List<Quest> questList)
        {
            this.questList = questList;
        }
    }
}
