/*
 * Shows a HUD panel that either tracks the current quest's goals or, when no quest is active,
 * offers a button to look for a new one. Start destroys the object when no QuestManager exists,
 * subscribes to the quest update and accept events, and picks the initial panel. Update keeps
 * asking for the new-quest notification while both panels are hidden and no quest is set, and the
 * notification appears after a delay. Goal tracker items are spawned from prefabs into
 * questTrackingHolder and kept in two lists, so that HideQuestTracking can destroy them.
 */
using Common.Managers;
using Common.Managers.States;
using Equipment;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestTracker : MonoBehaviour
{
    public GameObject newQuestNotification;
    public Button newQuestButton;

    public GameObject currentQuestTracking;
    public Transform questTrackingHolder;

    public GameObject collectGoalItemPrefab;
    public GameObject actionGoalItemPrefab;

    /// <summary>
    /// Stops coroutines from stacking: Update calls ShowNewQuestNotification every frame during the
    /// five-second delay, and only the first call starts WaitAndShowNotification.
    /// </summary>
    private bool tryingToShowNotif = false;

    private List<CollectGoalTrackingItem> collectGoals = new List<CollectGoalTrackingItem>();
    private List<ActionGoalTrackingItem> actionGoals = new List<ActionGoalTrackingItem>();

    private void Start()
    {
        if (!Manager.Contains<QuestManager>())
        {
            Destroy(gameObject);
            return;
        }

        Manager.Get<QuestManager>().onQuestUpdated.AddListener(OnQuestUpdate);
        Manager.Get<QuestManager>().OnQuestAccepted.AddListener(OnQuestAccepted);
        newQuestButton.onClick.AddListener(OnNewQuestButton);

        if (!Manager.Get<QuestManager>().IsCurrentQuestNull())
        {
            ShowQuestTracking();
        }
        else
        {
            HideQuestTracking();
        }
    }

    private void Update()
    {
        if (!currentQuestTracking.activeSelf 
            && !newQuestNotification.activeSelf
            && Manager.Get<QuestManager>().IsCurrentQuestNull())
        {
            ShowNewQuestNotification(5.0f);
        }
    }

    public void OnQuestUpdate()
    {
        // A quest that arrived while the notification was showing switches the panel to tracking.
        if (newQuestNotification.activeSelf && !Manager.Get<QuestManager>().IsCurrentQuestNull())
        {
            ShowQuestTracking();
        }

        // Only collect items are refreshed here; action items are left untouched.
        foreach (CollectGoalTrackingItem item in collectGoals)
        {
            item.Refresh();
        }

        // A finished or missing quest clears the goal items and hides the panel.
        if (Manager.Get<QuestManager>().IsCurrentQuestNull() || Manager.Get<QuestManager>().currentQuest.IsFinished())
        {
            HideQuestTracking();
        }
    }

    public void OnNewQuestButton()
    {
        Manager.Get<QuestManager>().CheckForQuests();
    }

    private void OnQuestAccepted()
    {
        if (!Manager.Get<QuestManager>().IsCurrentQuestNull())
        {
            ShowQuestTracking();
        }
    }
    
    public void ShowQuestTracking()
    {
        newQuestNotification.SetActive(false);
        currentQuestTracking.SetActive(true);

        Quest currentQuest = Manager.Get<QuestManager>().currentQuest;

        // Other goal types show the tracking panel with no items.
        switch(currentQuest.goalType)
        {
            case GoalType.Gather:
                SpawnCollectTrackers();
                break;
            case GoalType.Action:
                SpawnActionTracker();
                break;
        }
    }

    public void HideQuestTracking()
    {
        foreach (CollectGoalTrackingItem item in collectGoals)
        {
            DestroyUtil.DestroyIfNotNull(item.gameObject);
        }
        foreach (ActionGoalTrackingItem item in actionGoals)
        {
            DestroyUtil.DestroyIfNotNull(item.gameObject);
        }

        collectGoals.Clear();
        actionGoals.Clear();

        currentQuestTracking.SetActive(false);
    }

    private void SpawnCollectTrackers()
    {
        GoalCollect goal = Manager.Get<QuestManager>().currentQuest.goal as GoalCollect;

        // Creates one tracker per needed item, each given the item looked up by its key and the
        // amount needed.
        foreach (KeyValuePair<string, int> kvp in goal.neededItems)
        {
            GameObject cTrackerGO = Instantiate(collectGoalItemPrefab, questTrackingHolder);
            CollectGoalTrackingItem cTracker = cTrackerGO.GetComponent<CollectGoalTrackingItem>();
            cTracker.Init(Manager.Get<ItemManager>().itemContrainer.GetItem(kvp.Key), kvp.Value);
            collectGoals.Add(cTracker);
        }
    }
    
    private void SpawnActionTracker()
    {
        GameObject trackerGO = Instantiate(actionGoalItemPrefab, questTrackingHolder);
        ActionGoalTrackingItem tracker = trackerGO.GetComponent<ActionGoalTrackingItem>();
        actionGoals.Add(tracker);
    }

    public void ShowNewQuestNotification(float delay = 0.0f)
    {
        if (tryingToShowNotif)
        {
            return;
        }

        tryingToShowNotif = true;
        StartCoroutine(WaitAndShowNotification(delay));
    }

    private IEnumerator WaitAndShowNotification(float delay)
    {
        yield return new WaitForSeconds(delay);

        QuestManager manager = Manager.Get<QuestManager>();
        // The quest may have been set during the delay, in which case tracking is shown instead of
        // the notification, unless its acceptance already showed it.
        if (!manager.IsCurrentQuestNull())
        {
            if (!currentQuestTracking.activeSelf)
            {
                ShowQuestTracking();
            }
            tryingToShowNotif = false;
            yield break;
        }

        currentQuestTracking.SetActive(false);
        newQuestNotification.SetActive(true);

        tryingToShowNotif = false;
    }
}
