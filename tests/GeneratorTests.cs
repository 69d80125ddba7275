using System;
using Common.Managers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GeneratorTests
{
    // Into gameplay past the first tutorial, with a hen house built ahead of the player.
    static void HenHouse()
    {
        Game.Play();
        while (Game.Run("click rightButton").StartsWith("clicked"))
        {
        }
        Game.Run("menu Place HenHouse");
        EngineHost.Run(2f);
    }

    [Fact]
    public void FedHenHouseLaysEggsAndCollectPutsThemInTheBag()
    {
        HenHouse();
        Game.Run("click openButton");
        Assert.Contains("text generatedCounter \"0/5\"", Game.Screen());
        Game.Run("click refill");
        EngineHost.Run(11f);
        Assert.Contains("text generatedCounter \"1/5\"", Game.Screen());
        Game.Run("click collect");
        Assert.Contains("Egg 1", Game.Screen());
    }

    [Fact]
    public void UpgradeCostsCoinsAndUpgradeNowPutsUpTheNextBuilding()
    {
        HenHouse();
        Game.Run("click openButton");
        Game.Run("click upgradeButton");
        Assert.Contains("coins 250", Game.Screen());
        Assert.Contains("text upgradeTimer", Game.Screen());
        Game.Run("click upgradeNowButton");
        EngineHost.Run(3f);
        Assert.Contains("HenHouse2", Game.Run("find HenHouse"));
        Assert.Equal(2, Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0].currentLevel);
    }

    [Fact]
    public void UnfedHenHouseMakesNothing()
    {
        HenHouse();
        EngineHost.Run(11f);
        ResourceGeneratingPlaceable henHouse = Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0];
        Assert.False(henHouse.IsGenerating());
        Assert.Equal(0, henHouse.currentGeneratedAmount);
    }

    // A fed hen house saved 25 s ago (tick 10 s) has laid two eggs more when it loads.
    [Fact]
    public void LoadCatchesUpWhatWasMissedWhileClosed()
    {
        HenHouse();
        ResourceGeneratingPlaceable henHouse = Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0];
        henHouse.RefillAll();
        henHouse.Save();
        JObject saved = JObject.Parse(WorldPlayerPrefs.get.GetString(henHouse.saveKey, ""));
        saved["timeSaved"] = saved.Value<double>("timeSaved") - 25.0;
        WorldPlayerPrefs.get.SetString(henHouse.saveKey, saved.ToString());
        ResourceGeneratingPlaceable loaded = UnityEngine.Object.Instantiate(Manager.Get<PlaceableManager>().GetByName("HenHouse")) as ResourceGeneratingPlaceable;
        loaded.worldUsed = henHouse.worldUsed;
        loaded.buildNumber = henHouse.buildNumber;
        loaded.LoadFromSaved();
        Assert.Equal(henHouse.currentGeneratedAmount + 2, loaded.currentGeneratedAmount);
        Assert.True(loaded.itemToCurrentFillValue[loaded.itemsNeededToWork[0]] < 1f);
    }
}
