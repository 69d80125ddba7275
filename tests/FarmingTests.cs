/*
 * Checks the farming loop on a field that Field places through the build menu and waits out. Each
 * test then sows through the field's interact button or the manage tab's sow-now list, and reads
 * growth from the stage object's name and the counts on screen.
 */
using System.Linq;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FarmingTests
{
    // Into gameplay past the first tutorial, with a field built 3 m ahead of the player through the
    // build menu's fields tab.
    static void Field()
    {
        Game.Play();
        Game.ClosePages();
        Game.Run("click Build");
        Game.Run("click CategoryFields");
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Game.Run("stick 0 1 0.3");
        Game.Run("click apply");
        // The 22 s run lets the placed field finish before the tests use it.
        EngineHost.Run(22f);
    }

    [Fact]
    public void SowWaterGrowAndHarvestPutsTheCropInTheBag()
    {
        Field();
        Game.Run("click interactButton");
        Game.Run("click Wheat");
        Assert.Contains("coins 340", Game.Screen());
        Game.Run("click interactButton");
        EngineHost.Run(3f);
        Assert.Contains("Water 2", Game.Screen());
        // Watered wheat must show stage 2 by 8 s and stage 3 by 14 s after watering.
        EngineHost.Run(5f);
        Assert.Contains("WheatStage2", Game.Run("find Stage"));
        EngineHost.Run(6f);
        Assert.Contains("WheatStage3", Game.Run("find Stage"));
        Game.Run("click harvestButton");
        Assert.Contains("Wheat 1", Game.Screen());
    }

    [Fact]
    public void UnwateredFieldDoesNotGrow()
    {
        Field();
        Game.Run("click interactButton");
        Game.Run("click Carrot");
        EngineHost.Run(12f);
        Assert.Contains("CarrotStage1", Game.Run("find Stage"));
        Assert.DoesNotContain("harvestButton", Game.Screen());
    }

    [Fact]
    public void SowNowFromTheListChargesSowsAndWaters()
    {
        Field();
        Game.Run("click Build");
        Game.Run("click tabMANAGE");
        // One frame runs so the manage tab is filled before its sowNowButton is clicked.
        EngineHost.Frame();
        Game.Run("click sowNowButton");
        Game.Run("click Carrot");
        Game.Run("click sowButton");
        EngineHost.Run(1f);
        Assert.Contains("coins 340", Game.Screen());
        Assert.Contains("CarrotStage1", Game.Run("find Stage"));
        // The first generator is taken to be the field; the cast throws if it is another kind.
        GrowingResourceGenerator field = (GrowingResourceGenerator)Manager.Get<PassiveResourceGeneratorsManager>().generatingPlaceables[0];
        Assert.True(field.IsGenerating());
    }
}
