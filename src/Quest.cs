/*
 * A quest definition edited in the inspector: the goal type, the required items with their counts,
 * the required action, the giver and the dialogue keys. itemsRequired and itemNames mirror each
 * other; the two serialize methods copy one into the other, so assets hold names and live item
 * references are looked up again.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Equipment;
using UnityEngine;

[Serializable]
public class Quest
{
    [HideInInspector] public int softCurrencyReward;
    /// <summary>
    /// Not serialized, so a goal has to be assigned before IsFinished or OnComplete is called.
    /// </summary>
    [NonSerialized] public AbstractGoal goal;
    public GoalType goalType;
    public List<Item> itemsRequired;
    public string[] itemNames;
    public string itemNamesString;
    public List<int> numberOfItemsRequired;
    public string actionRequired;
    public string questGiverName = "grandpa";
    public string startLineTranslationKey = "quest.start.";
    public string endLineTranslationKey = "quest.end.";
    [HideInInspector] public bool isRandomized;

    public bool IsFinished()
    {
        return goal.IsFinished();
    }

    public void OnComplete()
    {
        goal.OnComplete();
    }

    /// <summary>
    /// Rebuilds the item list from itemNames by looking each name up in the item manager.
    /// OnAfterDeserialize does the same.
    /// </summary>
    public void UpdateItemList()
    {
        itemsRequired = new List<Item>();
        for (var i = 0; i < itemNames.Length; i++)
            itemsRequired.Add(Manager.Get<ItemManager>().itemContrainer.GetItem(itemNames[i]));
    }

    public void OnAfterDeserialize()
    {
        itemsRequired = new List<Item>();
        for (var i = 0; i < itemNames.Length; i++)
            itemsRequired.Add(Manager.Get<ItemManager>().itemContrainer.GetItem(itemNames[i]));
    }

    /// <summary>
    /// Stores only each item's name, so the list can be rebuilt after loading.
    /// </summary>
    public void OnBeforeSerialize()
    {
        itemNames = new string[itemsRequired.Count];
        for (var i = 0; i < itemsRequired.Count; i++)
            itemNames[i] = itemsRequired[i].itemName;
    }

    /// <summary>
    /// Pays this quest's own hidden reward, which is separate from the goal's softCurrencyReward.
    /// </summary>
    public void OnReward()
    {
        Manager.Get<SoftCurrencyManager>().OnCurrencyChange(softCurrencyReward);
    }
}
