/*
 * Tracks the player's item counts by item name and saves them to PlayerPrefs as JSON after every
 * change. The key is per world when a WorldManager is registered. Init loads the stored counts, or
 * on a first run grants a starting ItemPack. Adding an item notifies the quest manager and builds
 * a gather stat for resource items, and removing clamps counts at zero. BuyItem chains
 * HaveItemCount, DecreaseItem and AddItem into a check-then-trade step.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using Equipment;

namespace Equipment
{
    [System.Serializable]
    public class PlayerItems
    {
        /// <summary>
        /// Keys are item names as in Item.itemName; values are counts.
        /// </summary>
        public SerializableDictionary<string, int> storage;

        public PlayerItems()
        {
            this.storage = new SerializableDictionary<string, int>();
        }

        public static PlayerItems Init(ItemPack startingPack)
        {
            PlayerItems items = new PlayerItems();
            SerializableDictionary<string, int> storage = PlayerItems.Load(PlayerItems.GetPrefsKey());
            // Null means nothing is stored yet (see Load). The starting pack is then granted, and
            // AddItem saves it.
            if (storage == null)
            {
                items = new PlayerItems();
                items.AddItemPack(startingPack);
            }
            else
            {
                items.storage = storage;
            }
            return items;
        }

        /// <summary>
        /// Returns key used to store info in PlayerPrefs
        /// </summary>
        /// <returns></returns>
        public static string GetPrefsKey()
        {
            if (Manager.Contains<WorldManager>())
            {
                // Example: a world named Alpha gives the key Alpha.equipment.playerItems.
                return Manager.Get<WorldManager>().currentWorld.world.worldName + ".equipment.playerItems";
            }
            return "equipment.playerItems";
        }

        public int ItemCount(string itemId)
        {
            // Ids that were never stored count as 0.
            if (this.storage.Contains(itemId))
            {
                return this.storage[itemId];
            }
            return 0;
        }

        public int ItemCount(Item item)
        {
            if (item == null)
            {
                return 0;
            }
            return this.ItemCount(item.itemName);
        }

        public void AddItemPack(ItemPack itemPack)
        {
            this.AddItem(itemPack.entries.ToArray());
            this.AddItem(itemPack.simpleEntries.ToArray());
        }

        public bool CanAffordStructure(BaseStructure structure, int count)
        {
            // The cost scales with count: a cost of 5 for 3 structures needs 15 of the cost item.
            return this.ItemCount(structure.structureCost.item) >= structure.structureCost.count * count;
        }

        public bool ItemExist(Item item)
        {
            return this.storage.Contains(item.itemName);
        }

        public void AddItem(string itemId, int count, int resourcesNeededToGather = 1)
        {
            // Updates the raw dictionary through its helper, then saves. Because of this, adding a
            // pack saves once per entry.
            storage.GetDict().AddToValueOrCreate(itemId, count);
            if (Manager.Contains<QuestManager>())
            {
                Manager.Get<QuestManager>().OnItemCollected(itemId);
            }
            this.Save();
            if (Manager.Contains<ItemManager>())
            {
                Item item = Manager.Get<ItemManager>().itemContrainer.GetItem(itemId);
                // Only items known to the ItemManager with type Resource produce a
                // ResourceGatherStat. resourcesNeededToGather is passed through to it.
                if (item && item.type == ItemTypes.Resource)
                {
                    new LowPolyStatSender.ResourceGatherStat(count, itemId, resourcesNeededToGather);
                }
            }
        }

        public void DecreaseItem(string itemId, int howMuch)
        {
            // Unknown ids stay absent rather than being stored as 0, but the save still happens.
            if (this.storage.Contains(itemId))
            {
                int value = this.storage[itemId];
                // Clamped at zero: 3 minus 5 stores 0.
                this.storage[itemId] = Mathf.Max(0, value - howMuch);
            }
            this.Save();
        }

        public void AddItem(params SimpleEntry[] entries)
        {
            foreach (SimpleEntry entry in entries)
            {
                this.AddItem(entry.item, entry.count);
            }
        }

        public void AddItem(params ItemEntry[] entries)
        {
            foreach (ItemEntry entry in entries)
            {
                this.AddItem(entry.item.itemName, entry.count);
            }
        }

        public void BuyItem(string itemId, ItemEntry entry, int count, Action onSuccess)
        {
            // The total price is the unit entry times count. A unit cost of 10 bought twice takes
            // 20 of entry.item.
            ItemEntry itemEntry = new ItemEntry(entry.item, entry.count * count);
            if (!this.HaveItemCount(new ItemEntry[]
            {
                itemEntry
            }))
            {
                // A purchase the player cannot afford returns silently, and onSuccess is not
                // called.
                return;
            }
            this.DecreaseItem(new ItemEntry[]
            {
                itemEntry
            });
            // The bought item is credited by itemId, which is separate from the item paid with.
            this.AddItem(itemId, count);
            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        public void DecreaseItem(params ItemEntry[] entries)
        {
            foreach (ItemEntry entry in entries)
            {
                // Null items are skipped. Each entry saves in the inner call, and there is one
                // more save at the end.
                if (!(entry.item == null))
                {
                    this.DecreaseItem(entry.item.itemName, entry.count);
                }
            }
            this.Save();
        }

        public bool HaveItemCount(params ItemEntry[] entries)
        {
            foreach (ItemEntry entry in entries)
            {
                // Null items pass the check, and an empty list returns true. A missing name or too
                // small a count fails.
                if (!(entry.item == null))
                {
                    if (this.storage.Contains(entry.item.itemName))
                    {
                        if (this.storage[entry.item.itemName] < entry.count)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public List<ItemEntry> GetItemEntries()
        {
            List<ItemEntry> list = new List<ItemEntry>();
            // Requires a registered ItemManager. Stored ids it cannot resolve are left out of the
            // result.
            ItemManager itemManager = Manager.Get<ItemManager>();

            foreach (KeyValuePair<string, int> item in storage.GetDict())
            {
                Item i = itemManager.itemContrainer.GetItem(item.Key);
                if (i != null)
                {
                    list.Add(new ItemEntry(i, item.Value));
                }
            }

            return list;
        }

        #region Persistency
        
        public virtual void Save()
        {
            // Serializes the storage object with JsonUtility, and Load reads it back as the same
            // type.
            string json = JsonUtility.ToJson(storage);
            PlayerPrefs.SetString(PlayerItems.GetPrefsKey(), json);
        }

        public static SerializableDictionary<string, int> Load(string key)
        {
            string json = PlayerPrefs.GetString(key, string.Empty);
            // Absent or empty data returns null, which Init treats as a first run.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            SerializableDictionary<string, int> storage = JsonUtility.FromJson<SerializableDictionary<string, int>>(json);
            return storage;
        }

        #endregion
    }
}
