/*
 * Asset that holds a list of Item assets and is created from the Items menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Equipment
{
    [CreateAssetMenu(fileName = "ItemGroup", menuName = "Items/ItemGroup", order = 2)]
    public class ItemGroup : ScriptableObject
    {
        public List<Item> items;

        public ItemGroup()
        {
        }
    }
}
