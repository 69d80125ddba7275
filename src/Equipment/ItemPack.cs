/*
 * Starting or reward item bundles as assets. Each ItemEntry pairs an Item reference with a count,
 * and each SimpleEntry pairs an item name with a count. PlayerItems.AddItemPack credits both
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Equipment
{
    [System.Serializable]
    public class ItemEntry
    {
        public Item item;
        public int count;

        public ItemEntry(Item item, int count)
        {
            this.item = item;
            this.count = count;
        }
    }

    /// <summary>
    /// Refers to an item by name only, so it can name items that have no asset reference.
    /// </summary>
    [System.Serializable]
    public class SimpleEntry
    {
        public string item;
        public int count;

        public SimpleEntry(string item, int count)
        {
            this.item = item;
            this.count = count;
        }
    }

    [CreateAssetMenu(fileName = "ItemGroup", menuName = "Items/ItemPack", order = 2)]
    public class ItemPack : ScriptableObject
    {
        public List<ItemEntry> entries;

        public List<SimpleEntry> simpleEntries;
    }
}
