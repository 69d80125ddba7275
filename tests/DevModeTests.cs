// Developer mode and its tools: the developer buttons and the debug panel of the gameplay HUD.
using System;
using System.Linq;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts play afresh through Game.Play and drives the game with Game.Run commands and
/// EngineHost time. Tests that turn on terrain editing clear its static isActive flag in finally,
/// because the world lives in static state shared from test to test.
/// </summary>
public class DevModeTests
{
    /// <summary>
    /// Starts play, steps through the pages that show a rightButton, then turns developer mode on
    /// from the menu; it returns the machine for the tests that check which state is current.
    /// </summary>
    static StateMachineManager PlayAsDeveloper()
    {
        StateMachineManager machine = Game.Play();
        // Ten clicks at most, so the loop ends even if a rightButton stays on screen.
        for (int i = 0; i < 10 && Game.Screen().Contains("rightButton"); i++)
        {
            Game.Run("click rightButton");
        }
        // DebugRemoveAds must be absent before the switch, so the later asserts show that
        // developer mode was turned on by the menu item rather than already on.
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
        // The variable has to be set before Game.Play for play to start in developer mode. The
        // finally block removes it (a null value deletes an environment variable), so the tests
        // that follow start as a plain player.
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
        // Coins and Wood are compared with their counts before the clicks, but Carrot is compared
        // with 100 outright, so this expects the player to start with no carrots.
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
        // The first click turns off both the capsule collider and the YPositionKeeper; after the
        // second click only the collider is checked.
        Assert.False(player.GetComponent<CapsuleCollider>().enabled);
        Assert.False(player.GetComponent<YPositionKeeper>().enabled);
        Game.Run("click enableColliderButton");
        Assert.True(player.GetComponent<CapsuleCollider>().enabled);

        // From the start, two clicks show x3 and two more show x1 again, so the speed wraps round
        // instead of staying at its highest. The label is "Speed", a line break, then the factor.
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
        // The debug button must not mark ads as bought: IsAdsFree stays false and the button stays
        // on screen.
        Assert.False(AdUnlockHandler.get.IsAdsFree);
        Assert.Contains("button DebugRemoveAds", Game.Screen());
    }

    static float Ground(Vector3 position)
    {
        // The ray starts 200 m above the position and runs 400 m down against the terrain layers
        // only, so it finds ground up to 200 m above or below; a miss fails the test here.
        Assert.True(Physics.Raycast(position + Vector3.up * 200f, Vector3.down, out RaycastHit hit, 400f, LayerConst.GetTerrainLayerMask()));
        return hit.point.y;
    }

    // The brush's edits go to the height map under the brush and rebuild the chunks there: raise and
    // lower through their buttons, flatten to the slider's height, paint the chosen biome.
    [Fact]
    public void TerrainEditingChangesTheGroundUnderTheBrush()
    {
        PlayAsDeveloper();
        Game.Run("click terrainEditingButton");
        try
        {
            // The module is fetched for its dropdowns and slider, and the brush is the clone hung
            // under the player object.
            TerrainEditingModule module = UnityEngine.Object.FindObjectOfType<TerrainEditingModule>();
            Transform brush = WorldSupervisor.instance.GetPlayerObject().transform.Find("brush(Clone)");
            float before = Ground(brush.position);
            // Raising and lowering must each move the ground more than 1 m in half a second, with
            // lowering measured from the raised height.
            Game.Run("hold upTerrain 0.5");
            float raised = Ground(brush.position);
            Assert.True(raised > before + 1f);
            Game.Run("hold lowerTerrain 0.5");
            Assert.True(Ground(brush.position) < raised - 1f);

            // With mode 0 and the slider at 0.5, the ground must flatten to 30, compared after
            // rounding both values to whole units.
            module.modeDropdown.value = 0;
            module.flattenHeightSlider.value = 0.5f;
            Game.Run("hold flattenTerrain 0.5");
            Assert.Equal(30f, Ground(brush.position), 0);

            module.modeDropdown.value = 3;
            // The biome is picked by its option text; if no option reads DESERT, FindIndex gives
            // -1.
            module.biomDropdown.value = module.biomDropdown.options.FindIndex(option => option.text == "DESERT");
            Game.Run("hold paintButton 0.5");
            Assert.Equal(WorldGenerator.PixelColorsProvider.PixelType.DESERT, BiomChecker.WorldPositionToBiom(brush.position));
            Game.Run("click closeButton");
            Assert.Contains("button BagMenu", Game.Screen());
        }
        finally
        {
            // isActive is static, so leaving it set would carry terrain editing into the next
            // test's world.
            TerrainEditingModule.isActive = false;
        }
    }

    // Held smaller, the brush stops at its smallest size, where it still raises the ground under it.
    [Fact]
    public void TheBrushShrinksToItsSmallestSizeAndStillRaises()
    {
        PlayAsDeveloper();
        Game.Run("click terrainEditingButton");
        try
        {
            Transform brush = WorldSupervisor.instance.GetPlayerObject().transform.Find("brush(Clone)");
            // Six seconds of holding must reach the smallest size, after which a 0.2 s raise must
            // still lift the ground more than 1 m.
            Game.Run("hold brushSizeDown 6");
            float before = Ground(brush.position);
            Game.Run("hold upTerrain 0.2");
            Assert.True(Ground(brush.position) > before + 1f);
        }
        finally
        {
            TerrainEditingModule.isActive = false;
        }
    }

    // A brush half a step larger raises the ground evenly on both sides of its middle.
    [Fact]
    public void AHalfStepLargerBrushRaisesEvenlyAroundItsMiddle()
    {
        PlayAsDeveloper();
        Game.Run("click terrainEditingButton");
        try
        {
            TerrainEditingModule module = UnityEngine.Object.FindObjectOfType<TerrainEditingModule>();
            Transform brush = WorldSupervisor.instance.GetPlayerObject().transform.Find("brush(Clone)");
            Game.Run("hold brushSizeUp 0.3");
            Assert.Equal(10.5f, module.brushSize);
            WorldGenerator.Vector2i at = WorldSupervisor.instance.GetDataPosition(brush.position);
            // The 10 by 10 block starts five cells before the brush's data position on both axes,
            // so index 55 (5 × 10 + 5) is the cell under the brush and indices 50 to 59 are the
            // line of ten through it.
            float[] before = WorldSupervisor.instance.sectorKeeper.GetHeights(at.x - 5, at.y - 5, 10, 10);
            Game.Run("hold upTerrain 0.5");
            float[] after = WorldSupervisor.instance.sectorKeeper.GetHeights(at.x - 5, at.y - 5, 10, 10);
            Assert.True(after[55] > before[55]);
            for (int x = 0; x < 5; x++)
            {
                // The pairs 50/59, 51/58 up to 54/55 mirror each other about the middle of that
                // line, and each pair's rise must match to three decimals.
                Assert.Equal(after[50 + x] - before[50 + x], after[59 - x] - before[59 - x], 3);
            }
        }
        finally
        {
            TerrainEditingModule.isActive = false;
        }
    }

    static string Wearing(GameObject part)
    {
        // Callers match this name by prefix, so a skin1 check also passes for skin1Overlay.
        return part.GetComponent<Renderer>().sharedMaterial.name;
    }

    [Fact]
    public void SkinsSwitchWholeAndByPart()
    {
        Game.Play();
        PlayerGraphic graphic = WorldSupervisor.instance.GetPlayerScript().playerGraphic;
        // SetSkin(0) fixes a known start, so the steps below follow from skin0 whatever skin an
        // earlier test left.
        graphic.SetSkin(0);
        Assert.StartsWith("skin0", Wearing(graphic.head));
        // NextSkin changes every part together, overlays included, and with skin1 the gender
        // becomes Female.
        graphic.NextSkin();
        Assert.StartsWith("skin1", Wearing(graphic.head));
        Assert.StartsWith("skin1", Wearing(graphic.leftLeg));
        Assert.StartsWith("skin1Overlay", Wearing(graphic.headOverlay));
        Assert.Equal(Skins.Skin.Gender.Female, graphic.currentGender);
        // NextHead and NextLegs each turn only their own part from skin1 back to skin0, while the
        // torso still shows skin1.
        graphic.NextHead();
        Assert.StartsWith("skin0", Wearing(graphic.head));
        Assert.StartsWith("skin1", Wearing(graphic.torso));
        graphic.NextLegs();
        Assert.StartsWith("skin0", Wearing(graphic.leftLeg));
    }

    // The test world's sector and config come from Resources; in it, the button lays out every
    // structure in rows at 40 m and the mobs in a row behind them.
    [Fact]
    public void TestWorldButtonLoadsTheTestWorldWhereItLaysOutEveryStructureAndMob()
    {
        StateMachineManager machine = PlayAsDeveloper();
        // The first click switches worlds through the wait state, which must give way to gameplay
        // within 5 s. The second click, now in the test world, lays everything out.
        Game.Run("click TestWorld");
        Assert.IsType<WaitState>(machine.currentState);
        EngineHost.Run(5f);
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Equal("testWorld", WorldSupervisor.instance.worldName);

        Game.Run("click TestWorld");
        BasicStructure[] structures = UnityEngine.Object.FindObjectsOfType<BasicStructure>();
        foreach (StructureInfo info in WorldSupervisor.instance.structureSupervisor.possibleStructures)
        {
            // Positions are compared exactly, so each clone must sit at y 40 and z 710 or 720 with
            // nothing moving it before the check. Only the presence of each expected name is
            // checked, not the count.
            Assert.Contains(structures, s => s.name == info.structName + "(Clone)" && s.transform.position.y == 40f && (s.transform.position.z == 710f || s.transform.position.z == 720f));
        }
        Mobs.Mob[] mobs = UnityEngine.Object.FindObjectsOfType<Mobs.Mob>();
        foreach (Mobs.MobInfo info in WorldSupervisor.instance.mobSupervisor.mobList.possibleMobs)
        {
            Assert.Contains(mobs, m => m.name == info.mobName + "(Clone)" && m.transform.position.y == 40f && m.transform.position.z == 735f);
        }
    }

    // The wait state covers the two scene loads; past its time the player keeps gameplay and its HUD.
    [Fact]
    public void TheTestWorldKeepsGameplayPastTheWaitStatesTime()
    {
        StateMachineManager machine = PlayAsDeveloper();
        Game.Run("click TestWorld");
        // Twelve seconds is well past the 5 s the switch takes in the test above, and gameplay
        // with its Map button must still hold.
        EngineHost.Run(12f);
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Contains("button Map", Game.Screen());
    }

    [Fact]
    public void DebugMinimapMarksWhereThePlayerIs()
    {
        PlayAsDeveloper();
        // The 0.2 s run lets frames pass before the minimap's texture is read.
        EngineHost.Run(0.2f);
        Texture2D map = (Texture2D)UnityEngine.Object.FindObjectOfType<DebugMinimap>().GetComponent<UnityEngine.UI.RawImage>().texture;
        WorldGenerator.Vector2i at = WorldSupervisor.instance.GetDataPosition(WorldSupervisor.instance.GetPlayerObject().transform.position);
        // The texture is indexed by the same data coordinates that GetDataPosition gives. The
        // player's own pixel must be black and the pixel five cells off on both axes must not be,
        // which bounds the marker's size.
        Assert.Equal(Color.black, map.GetPixel(at.x, at.y));
        Assert.NotEqual(Color.black, map.GetPixel(at.x + 5, at.y + 5));
    }
}
