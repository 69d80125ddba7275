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
    public void TerrainEditingRaisesTheGroundNearTheBrush()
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
            Game.Run("click closeButton");
            Assert.Contains("button BagMenu", Game.Screen());
        }
        finally
        {
            TerrainEditingModule.isActive = false;
        }
    }

    static string Wearing(GameObject part)
    {
        return part.GetComponent<Renderer>().sharedMaterial.name;
    }

    [Fact]
    public void SkinsSwitchWholeAndByPart()
    {
        Game.Play();
        PlayerGraphic graphic = WorldSupervisor.instance.GetPlayerScript().playerGraphic;
        graphic.SetSkin(0);
        Assert.StartsWith("skin0", Wearing(graphic.head));
        graphic.NextSkin();
        Assert.StartsWith("skin1", Wearing(graphic.head));
        Assert.StartsWith("skin1", Wearing(graphic.leftLeg));
        Assert.StartsWith("skin1Overlay", Wearing(graphic.headOverlay));
        Assert.Equal(Skins.Skin.Gender.Female, graphic.currentGender);
        graphic.NextHead();
        Assert.StartsWith("skin0", Wearing(graphic.head));
        Assert.StartsWith("skin1", Wearing(graphic.torso));
        graphic.NextLegs();
        Assert.StartsWith("skin0", Wearing(graphic.leftLeg));
    }

    // The test world's sector and config come from Resources; InitializationState lets the world
    // manager's current world win, so the player comes back to gameplay in that world.
    [Fact]
    public void TestWorldButtonReloadsGameplayThroughTheEmptyScene()
    {
        StateMachineManager machine = PlayAsDeveloper();
        string world = WorldSupervisor.instance.worldName;
        Game.Run("click TestWorld");
        Assert.IsType<WaitState>(machine.currentState);
        EngineHost.Run(3f);
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Equal("Gameplay", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1024, Resources.Load<WorldGenerator.SectorAsset>("Data/RealTestWorld/realTestWorld").heightmaps[0].width);
        Assert.Equal(world, WorldSupervisor.instance.worldName);
    }

    [Fact]
    public void DebugMinimapMarksWhereThePlayerIs()
    {
        PlayAsDeveloper();
        EngineHost.Run(0.2f);
        Texture2D map = (Texture2D)UnityEngine.Object.FindObjectOfType<DebugMinimap>().GetComponent<UnityEngine.UI.RawImage>().texture;
        WorldGenerator.Vector2i at = WorldSupervisor.instance.GetDataPosition(WorldSupervisor.instance.GetPlayerObject().transform.position);
        Assert.Equal(Color.black, map.GetPixel(at.x, at.y));
        Assert.NotEqual(Color.black, map.GetPixel(at.x + 5, at.y + 5));
    }
}
