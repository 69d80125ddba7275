/*
 * Seed asset linking an item to three growth-stage prefabs. GetSeedCost reads the cost from the
 * farm settings by the item's name rather than from the SeedCost field.
 */
using Common.Managers;
using Common.Settings;
using Equipment;
using UnityEngine;

[CreateAssetMenu(fileName = "Item", menuName = "Items/FarmingSeed", order = 1)]
public class FarmingSeed : ScriptableObject
{
    public Item item;
    public int SeedCost;
    public bool swarm;
    public GameObject[] growthStages = new GameObject[3];

    public int GetSeedCost()
    {
        var modelSettings = Manager.Get<ModelManager>().farmSettings;
        return modelSettings.GetSeedCost(item.itemName);
    }
}
