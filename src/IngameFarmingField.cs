/*
 * A field in the world. Near it the Farming module lets the player sow, water and harvest it. The
 * crop is shown by the sown seed's current growth-stage prefab, one copy on each crop spot (or on
 * the field itself when it has none), and replaced whenever the stage changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameFarmingField : IngameResourceGeneratingStructure
{
    public Transform[] cropSpots;

    private List<GameObject> decorations = new List<GameObject>();

    public GrowingResourceGenerator growingPlaceable
    {
        get { return generatingPlaceable as GrowingResourceGenerator; }
    }

    public bool IsFieldSown()
    {
        return growingPlaceable.seedSown != null;
    }

    public bool IsFieldGrown()
    {
        return growingPlaceable.currentGeneratedAmount > 0;
    }

    // Water left, 0 to 1: the fill of the item the field needs to work.
    public float GetWaterLevel()
    {
        GrowingResourceGenerator field = growingPlaceable;
        if (field.itemToCurrentFillValue == null || field.itemsNeededToWork.Length == 0)
        {
            return 0f;
        }
        return Mathf.Clamp01(field.itemToCurrentFillValue[field.itemsNeededToWork[0]]);
    }

    public void WaterTheField()
    {
        foreach (var item in growingPlaceable.itemsNeededToWork)
        {
            growingPlaceable.Refuel(item);
        }
        growingPlaceable.Save();
    }

    public void OnHarvest()
    {
        OnGather();
    }

    public override void SetPlaceable(ResourceGeneratingPlaceable placeable)
    {
        base.SetPlaceable(placeable);
        OnDecorationsChanged();
    }

    public void OnDecorationsChanged()
    {
        foreach (GameObject decoration in decorations)
        {
            DestroyUtil.DestroyIfNotNull(decoration);
        }
        decorations.Clear();

        GrowingResourceGenerator field = growingPlaceable;
        int stage = field == null ? -1 : field.GetGrowthStage();
        if (stage < 0 || field.seedSown.growthStages[stage] == null)
        {
            return;
        }
        GameObject prefab = field.seedSown.growthStages[stage];
        if (cropSpots == null || cropSpots.Length == 0)
        {
            decorations.Add(Instantiate(prefab, transform));
            return;
        }
        foreach (Transform spot in cropSpots)
        {
            decorations.Add(Instantiate(prefab, spot.position, spot.rotation, spot));
        }
    }
}
