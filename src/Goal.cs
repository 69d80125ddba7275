/*
 * Quest goals behind one interface. AbstractGoal supplies defaults that report no progress and
 * never finish. GoalAction finishes once a matching action name is reported, and GoalCollect
 * tracks item counts against the required amounts. Callers feed progress through TryToUpdate,
 * check IsFinished, then call OnComplete; ForceCompleteGoal marks a goal done without the real
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Equipment;
using UnityEngine;

[Serializable]
public abstract class AbstractGoal
{
    public int softCurrencyReward;

    public virtual float GetProgress()
    {
        return 0;
    }

    public virtual void ClearProgress()
    {
    }

    public virtual bool IsFinished()
    {
        return false;
    }

    public virtual void OnComplete()
    {
    }

    public virtual void ForceCompleteGoal()
    {
    }
}


[Serializable]
public class GoalAction : AbstractGoal
{
    public string actionRequired;
    private bool _actionPerformed;

    public GoalAction()
    {
    }

    public GoalAction(string action)
    {
        actionRequired = action;
        _actionPerformed = false;
    }

    public override bool IsFinished()
    {
        return _actionPerformed;
    }

    /// <summary>
    /// The match is exact and case-sensitive, and a null argument throws. Once the flag is set,
    /// nothing here clears it.
    /// </summary>
    public void TryToUpdate(string actionPerformed)
    {
        if (actionPerformed.Equals(actionRequired))
            _actionPerformed = true;
    }

    public override void ForceCompleteGoal()
    {
        TryToUpdate(actionRequired);
    }
}


[Serializable]
public class GoalCollect : AbstractGoal
{
    public Dictionary<string, int> neededItems;
    public Dictionary<string, int> currentProgress;

    public GoalCollect()
    {
    }

    /// <summary>
    /// Each required item starts at zero progress. A duplicate item name in the list throws on Add.
    /// </summary>
    public GoalCollect(List<SimpleEntry> itemsRequired)
    {
        neededItems = new Dictionary<string, int>();
        currentProgress = new Dictionary<string, int>();

        foreach (var entry in itemsRequired)
        {
            neededItems.Add(entry.item, entry.count);
            currentProgress.Add(entry.item, 0);
        }
    }

    public override bool IsFinished()
    {
        // True only when every required item has at least its needed count. An empty requirement
        // list counts as finished.
        return neededItems.All(item => currentProgress[item.Key] >= item.Value);
    }


    /// <summary>
    /// Removes the required amounts, not the tracked counts, from the player's items, so it belongs
    /// after IsFinished returns true.
    /// </summary>
    public override void OnComplete()
    {
        foreach (var item in neededItems)
            Manager.Get<ItemManager>().playerItems.DecreaseItem(item.Key, item.Value);
    }

    /// <summary>
    /// Stores the reported count as a total, not an increment, so reporting 3 twice leaves 3. Items
    /// outside the goal are ignored.
    /// </summary>
    public void TryToUpdate(string item, int count)
    {
        if (currentProgress.ContainsKey(item))
            currentProgress[item] = count;
    }

    public override void ForceCompleteGoal()
    {
        foreach (var item in neededItems)
            currentProgress[item.Key] = item.Value;
    }
}
