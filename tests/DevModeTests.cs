// Developer mode and its tools: the developer buttons and the debug panel of the gameplay HUD.
using System;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using Xunit;

public class DevModeTests
{
    static StateMachineManager PlayAsDeveloper()
    {
        StateMachineManager machine = Game.Play();
        for (int i = 0; i < 10 && Game.Screen().Contains("rightButton"); i++)
        {
            Game.Run("click rightButton");
        }
        Assert.DoesNotContain("DebugRemoveAds", Game.Screen());
        Assert.StartsWith("ran", Game.Run("menu Developer mode"));
        return machine;
    }

    [Fact]
    public void TurningDeveloperModeOnShowsTheDeveloperButtonsAndPanel()
    {
        PlayAsDeveloper();
        string screen = Game.Screen();
        foreach (string button in new[] { "DebugFly", "TestWorld", "Walk", "DebugRemoveAds", "CameraFirst", "coinsButton", "getResourcesButton" })
        {
            Assert.Contains("button " + button, screen);
        }
    }

    [Fact]
    public void TheStartSettingStartsInDeveloperMode()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DEVELOPER", "1");
        try
        {
            Game.Play();
            Assert.Contains("button DebugRemoveAds", Game.Screen());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PROGRAM_DEVELOPER", null);
        }
    }

    [Fact]
    public void DebugPanelAddsCoinsAndEveryItem()
    {
        PlayAsDeveloper();
        int coins = Manager.Get<SoftCurrencyManager>().softCurrency;
        PlayerItems items = Manager.Get<ItemManager>().playerItems;
        int wood = items.ItemCount("Wood");
        Game.Run("click coinsButton");
        Game.Run("click getResourcesButton");
        Assert.Equal(coins + 10000, Manager.Get<SoftCurrencyManager>().softCurrency);
        Assert.Equal(wood + 100, items.ItemCount("Wood"));
        Assert.Equal(100, items.ItemCount("Carrot"));
    }

    [Fact]
    public void DebugPanelTogglesTheColliderAndCyclesTheSpeed()
    {
        PlayAsDeveloper();
        GameObject player = WorldSupervisor.instance.GetPlayerObject();
        Game.Run("click enableColliderButton");
        Assert.False(player.GetComponent<CapsuleCollider>().enabled);
        Assert.False(player.GetComponent<YPositionKeeper>().enabled);
        Game.Run("click enableColliderButton");
        Assert.True(player.GetComponent<CapsuleCollider>().enabled);

        Game.Run("click speedButton");
        Game.Run("click speedButton");
        Assert.Contains("Speed\nx3", Game.Screen());
        Game.Run("click speedButton");
        Game.Run("click speedButton");
        Assert.Contains("Speed\nx1", Game.Screen());
    }

    [Fact]
    public void RemoveAdsDebugButtonStaysUnpaid()
    {
        PlayAsDeveloper();
        Game.Run("click DebugRemoveAds");
        Assert.False(AdUnlockHandler.get.IsAdsFree);
        Assert.Contains("button DebugRemoveAds", Game.Screen());
    }

    // The ground's height on a 4 m grid around a place, where the terrain has loaded.
    static float[] Ground(Vector3 place)
    {
        float[] heights = new float[21 * 21];
        for (int i = 0; i < heights.Length; i++)
        {
            RaycastHit hit;
            Vector3 at = place + new Vector3((i % 21 - 10) * 4f, 200f, (i / 21 - 10) * 4f);
            heights[i] = Physics.Raycast(at, Vector3.down, out hit, 400f, LayerConst.GetTerrainLayerMask()) ? hit.point.y : float.NaN;
        }
        return heights;
    }

    [Fact]
    public void TerrainEditingRaisesAndLowersTheGroundNearTheBrush()
    {
        PlayAsDeveloper();
        Game.Run("click terrainEditingButton");
        try
        {
            Vector3 brush = WorldSupervisor.instance.GetPlayerObject().transform.Find("brush(Clone)").position;
            float[] before = Ground(brush);
            Game.Run("hold upTerrain 0.5");
            float[] raised = Ground(brush);
            int changed = 0;
            while (changed < raised.Length - 1 && !(raised[changed] > before[changed]))
            {
                changed++;
            }
            Assert.True(raised[changed] > before[changed]);
            string held = Game.Run("hold lowerTerrain 0.5");
            Assert.True(Ground(brush)[changed] < raised[changed], before[changed] + " " + raised[changed] + " " + Ground(brush)[changed] + " at " + changed + held);
            Game.Run("click closeButton");
            Assert.Contains("button BagMenu", Game.Screen());
        }
        finally
        {
            TerrainEditingModule.isActive = false;
        }
    }
}
