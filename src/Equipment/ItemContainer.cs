/*
 * Every item the game knows, in groups; items are looked up by name.
 */
using UnityEngine;

namespace Equipment
{
    /// <summary>
    /// This attribute lets the asset be made from the editor's Items/ItemContainer create menu.
    /// </summary>
    [CreateAssetMenu(fileName = "ItemContainer", menuName = "Items/ItemContainer", order = 3)]
    public class ItemContainer : ScriptableObject
    {
        public ItemGroup[] itemGroups;

        /// <summary>
        /// The search goes through the groups and items in order, skipping null entries. The first
        /// name match wins, so a name repeated in a later group is never found. An unknown name
        /// gives null.
        /// </summary>
        public Item GetItem(string itemName)
        {
            foreach (ItemGroup group in itemGroups)
            {
                foreach (Item item in group.items)
                {
                    if (item != null && item.itemName == itemName)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public Sprite GetResourceSprite(string itemName)
        {
            Item item = GetItem(itemName);
            // An unknown name gives null instead of throwing.
            return item != null ? item.GetImageRep() : null;
        }
    }
}
