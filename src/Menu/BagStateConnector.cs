/*
 * The bag's view: one BagItem row per item the player has (a CloseButton child closes it).
 */
using System.Collections.Generic;
using Common.Managers.States.UI;
using Equipment;
using UnityEngine;

namespace Menu
{
    public class BagStateConnector : UIConnector
    {
        public GameObject bagItemPrefab;
        public Transform itemsHolder;

        public void Init(List<ItemEntry> entries)
        {
            foreach (ItemEntry entry in entries)
            {
                if (entry.count <= 0)
                {
                    continue;
                }
                GameObject row = Instantiate(bagItemPrefab, itemsHolder);
                row.GetComponent<BagItem>().Init(entry);
            }
        }
    }
}
