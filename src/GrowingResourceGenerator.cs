/*
 * A field: a resource generator that produces the crop of the seed sown in it. It grows only while
 * sown and watered (its water is the item it needs to work); the crop passes through the seed's
 * growth stages, the last one meaning grown (something to harvest). Harvesting puts the crop into
 * the bag and leaves the field unsown. The sown seed is saved beside the generator's own state.
 */
using Common.Managers;
using UnityEngine;

[CreateAssetMenu(fileName = "Placeable", menuName = "World/Building/PlaceableGrowingGenerator", order = 3)]
public class GrowingResourceGenerator : ResourceGeneratingPlaceable
{
    [HideInInspector]
    public FarmingSeed seedSown;

    private int shownGrowthStage = -1;

    private string seedSaveKey
    {
        get { return saveKey + ".seed"; }
    }

    public void SowField(FarmingSeed seed)
    {
        seedSown = seed;
        generatedItem = seed.item;
        currentGeneratedAmount = 0;
        Manager.Get<TimerManager>().SetTimer(GetTimerGeneratingKey(), timeToGenerate);
        Save();
        CheckGrowthStage();
    }

    public override bool IsGenerating()
    {
        return seedSown != null && base.IsGenerating();
    }

    public override bool CanGather()
    {
        return seedSown != null && base.CanGather();
    }

    public override void OnGather()
    {
        if (seedSown == null)
        {
            return;
        }
        base.OnGather();
        seedSown = null;
        generatedItem = null;
        Save();
        CheckGrowthStage();
    }

    public override void OnGlobalTick()
    {
        base.OnGlobalTick();
        CheckGrowthStage();
    }

    public override void OnGenerationTick()
    {
        base.OnGenerationTick();
        CheckGrowthStage();
    }

    // Index into the seed's growthStages: -1 when unsown, the last stage when grown, else by the
    // progress of the current growth tick.
    public int GetGrowthStage()
    {
        if (seedSown == null || seedSown.growthStages.Length == 0)
        {
            return -1;
        }
        int last = seedSown.growthStages.Length - 1;
        if (currentGeneratedAmount > 0 || last == 0)
        {
            return last;
        }
        float progress = 1f - GetSecondsToNextTick() / timeToGenerate;
        return Mathf.Clamp(Mathf.FloorToInt(progress * last), 0, last - 1);
    }

    private void CheckGrowthStage()
    {
        int stage = GetGrowthStage();
        if (stage == shownGrowthStage)
        {
            return;
        }
        shownGrowthStage = stage;
        Manager.Get<PassiveResourceGeneratorsManager>().OnRepresentationChangedCallback(this);
    }

    public override void LoadFromSaved()
    {
        // The seed comes first: the catch-up in the base load grows only a sown field.
        string seedName = WorldPlayerPrefs.get.GetString(seedSaveKey, string.Empty);
        seedSown = seedName.IsNOTNullOrEmpty() ? Manager.Get<FarmingManager>().GetSeedByName(seedName) : null;
        generatedItem = seedSown != null ? seedSown.item : null;
        base.LoadFromSaved();
    }

    public override void Save()
    {
        WorldPlayerPrefs.get.SetString(seedSaveKey, seedSown != null ? seedSown.item.itemName : string.Empty);
        base.Save();
    }
}
