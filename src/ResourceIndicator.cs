/*
 * Builds one counter per main resource of the current world config and, every frame, sets each
 * counter's text to the player's item count for that resource's name.
 */
using Common.Managers;
using Menu;
using UnityEngine;

public class ResourceIndicator:MonoBehaviour
{
    public GameObject resourceItemPrefab;
    UpgradeCostItem[] resourceCounters;

    // Start is called before the first frame update
    void Start()
    {
        // The array size is fixed here from the config at Start; Update indexes the config with
        // the same positions.
        resourceCounters = new Menu.UpgradeCostItem[WorldSupervisor.instance.GetWorldConfig().mainResources.Length];
        for (int i = 0; i < WorldSupervisor.instance.GetWorldConfig().mainResources.Length; i++)
        {
            var obj = GameObject.Instantiate(resourceItemPrefab, this.transform);
            var reference = obj.GetComponent<Menu.UpgradeCostItem>();
            resourceCounters[i] = reference;

            reference.resourceIcon.sprite = WorldSupervisor.instance.GetWorldConfig().mainResources[i].GetImageRep();
        }
    }

    // Update is called once per frame
    void Update()
    {
        for(int i = 0; i< resourceCounters.Length; i++)
        {
            // Counts are looked up by item name on every frame.
            resourceCounters[i].resourceCostText.text =  "" + Manager.Get<Equipment.ItemManager>().playerItems.ItemCount(WorldSupervisor.instance.GetWorldConfig().mainResources[i].itemName);
        }
    }
}
