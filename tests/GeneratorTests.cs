using System;
using Common.Managers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GeneratorTests
{
    // Into gameplay past the first tutorial, with a hen house built 3 m ahead of the player as a player
    // builds one: Build, its row, the site moved ahead, apply, then the building time.
    // A change to the hen house asset, if given, is made before gameplay takes its copies.
    static void HenHouse(Action<ResourceGeneratingPlaceable> asset = null)
    {
        Game.Start();
        asset?.Invoke(HenHouseAsset());
        PlayFromTitle();
        Game.Run("click Build");
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Game.Run("stick 0 1 0.3");
        Game.Run("click apply");
        EngineHost.Run(22f);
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

    // The next level's building stands where the first one stood, and shows its module again.
    [Fact]
    public void UpgradeCostsCoinsAndUpgradeNowPutsUpTheNextBuilding()
    {
        HenHouse();
        string place = Game.Run("find HenHouse1").Substring("HenHouse1(Clone)".Length);
        Game.Run("click openButton");
        Game.Run("click upgradeButton");
        Assert.Contains("coins 100", Game.Screen());
        Assert.Contains("text upgradeTimer", Game.Screen());
        Game.Run("click upgradeNowButton");
        EngineHost.Run(3f);
        Assert.Equal("HenHouse2(Clone)" + place, Game.Run("find HenHouse"));
        Assert.Equal(2, Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0].currentLevel);
        Assert.Equal(2, Manager.Get<PlaceableManager>().GetByName("HenHouse").currentLevel);
        Game.Run("click closeButton");
        EngineHost.Run(1f);
        Assert.Contains("text structureName \"HenHouse2\"", Game.Screen());
    }

    // The Manage screen's upgrade raises the building too: the next one stands and its own screen has the level.
    [Fact]
    public void AnUpgradeFromTheManageScreenPutsUpTheNextBuilding()
    {
        HenHouse();
        Game.Run("click Manage");
        EngineHost.Run(0.5f);
        Game.Run("click UPGRADE");
        EngineHost.Run(3f);
        Assert.StartsWith("HenHouse2(Clone)", Game.Run("find HenHouse"));
        Assert.Equal(2, Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0].currentLevel);
    }

    // The generators' list keeps its row open through an upgrade: the row's stars show the new level.
    [Fact]
    public void TheGeneratorsListRowShowsTheLevelAnUpgradeGives()
    {
        HenHouse();
        Game.Run("click Build");
        Game.Run("click tabMANAGE");
        EngineHost.Run(0.5f);
        Game.Run("click upgradeButton");
        EngineHost.Run(2.5f);
        Game.Run("click upgradeNowButton");
        EngineHost.Run(1f);

        Assert.Equal(2, Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0].currentLevel);
        PlaceableLevelIndicator indicator = UnityEngine.Object.FindObjectOfType<Menu.GeneratingManagedItem>().levelIndicator;
        Assert.True(indicator.stars[1].transform.GetChild(0).gameObject.activeSelf);
        Assert.False(indicator.stars[2].transform.GetChild(0).gameObject.activeSelf);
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

    // A hen house fed as the game was quit 22 s ago (tick 10 s) has laid the two eggs missed when the
    // game starts again, and one more as its tick (a timer not saved) comes due at once.
    [Fact]
    public void ARestartCatchesUpWhatWasMissedWhileClosed()
    {
        HenHouse();
        QuitFedSecondsAgo(22.0);

        Game.Restart();
        PlayFromTitle();
        Game.Run("click openButton");
        Assert.Contains("text generatedCounter \"3/5\"", Game.Screen());
    }

    // The hen house asset as the PlaceableManager holds it, before gameplay takes its copies.
    static ResourceGeneratingPlaceable HenHouseAsset()
    {
        return (ResourceGeneratingPlaceable)Manager.Get<PlaceableManager>().possibleObjects.Find(p => p.placeableName == "HenHouse");
    }

    // From the title the game stands at into gameplay, the first-run pages closed.
    static void PlayFromTitle()
    {
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(3f);
        Game.ClosePages();
    }

    // The hen house fed, its state closed and the game quit the given seconds ago.
    static void QuitFedSecondsAgo(double seconds)
    {
        Game.Run("click openButton");
        Game.Run("click refill");
        Game.Run("click closeButton");
        ResourceGeneratingPlaceable henHouse = Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0];
        EngineHost.Broadcast("OnApplicationQuit");
        JObject saved = JObject.Parse(WorldPlayerPrefs.get.GetString(henHouse.saveKey, ""));
        saved["timeSaved"] = saved.Value<double>("timeSaved") - seconds;
        WorldPlayerPrefs.get.SetString(henHouse.saveKey, saved.ToString());
        WorldPlayerPrefs.get.Save();
    }

    // A hen house that lays two eggs a tick lays two for each tick missed while the game was closed:
    // 12 s away (tick 10 s) give the missed tick and the one due at once, each of two eggs.
    [Fact]
    public void ARestartCatchesUpEveryEggOfEachMissedTick()
    {
        HenHouse(asset => asset.amountToGenerate = 2);
        QuitFedSecondsAgo(12.0);

        Game.Restart();
        HenHouseAsset().amountToGenerate = 2;
        PlayFromTitle();
        Game.Run("click openButton");
        Assert.Contains("text generatedCounter \"4/5\"", Game.Screen());
    }

    // A generator whose name holds a space is saved under a key with an underscore and found again by
    // its name after a restart.
    [Fact]
    public void AGeneratorNamedWithASpaceIsLoadedAfterARestart()
    {
        HenHouse(asset => asset.placeableName = "Hen House");
        QuitFedSecondsAgo(0.0);

        Game.Restart();
        HenHouseAsset().placeableName = "Hen House";
        PlayFromTitle();
        ResourceGeneratingPlaceable henHouse = Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables.Find(p => p.placeableName == "Hen House");
        Assert.NotNull(henHouse);
        Assert.True(henHouse.IsFueledUp());
    }

    // Fed again within the three seconds before the empty hen house's sign goes up, it shows no sign.
    [Fact]
    public void AHenHouseFedAgainBeforeItsSignShowsHasNoSign()
    {
        HenHouse();
        Manager.Get<Equipment.ItemManager>().playerItems.AddItem("Feed", 2);
        Game.Run("click openButton");
        Game.Run("click refill");
        EngineHost.Run(1f);
        Assert.Equal("nothing named BuildingNotification", Game.Run("find BuildingNotification"));
        // A second after the feed runs out the hen house is fed again.
        ResourceGeneratingPlaceable henHouse = Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0];
        for (int i = 0; i < 3000 && henHouse.IsFueledUp(); i++)
        {
            EngineHost.Frame();
        }
        EngineHost.Run(1f);
        Assert.False(henHouse.IsGenerating());
        Game.Run("click refill");
        EngineHost.Run(4f);
        Assert.True(henHouse.IsGenerating());
        Assert.Equal("nothing named BuildingNotification", Game.Run("find BuildingNotification"));
    }
}
