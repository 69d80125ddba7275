using Common.Managers;
using Menu;
using UnityEngine;
using Xunit;

public class BuildingTests
{
    static int Coins()
    {
        return Manager.Get<SoftCurrencyManager>().softCurrency;
    }

    [Fact]
    public void BuildingStandsAsASiteUntilItsTimerEnds()
    {
        Game.Play();
        int coins = Coins();
        Game.Run("click Build");
        Assert.Contains("buildButton", Game.Screen());
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Assert.Contains("button apply", Game.Screen());
        Game.Run("click apply");
        EngineHost.Run(1f);
        Assert.Contains("ConstructionSite", Game.Run("find ConstructionSite"));
        Assert.True(Coins() < coins);
        EngineHost.Run(25f);
        Assert.Contains("HenHouse1", Game.Run("find HenHouse"));
        Assert.Equal(1, Manager.Get<PlaceableManager>().GetByName("HenHouse").currentOwned);
    }

    // A site whose chunk is dropped while it is built ends as one building and one owned, whether its
    // timer ends after the chunk is back or while it is away.
    [Theory]
    [InlineData(5f)]
    [InlineData(30f)]
    public void ASiteWhoseChunkIsDroppedEndsAsOneBuilding(float away)
    {
        Game.Play();
        Game.ClosePages();
        Game.Run("click Build");
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Game.Run("click apply");
        EngineHost.Run(1f);
        Transform player = WorldSupervisor.instance.GetPlayerObject().transform;
        Vector3 start = player.position;
        player.position = start + new Vector3(0f, 0f, -320f);
        EngineHost.Run(away);
        Assert.Equal("nothing named ConstructionSite", Game.Run("find ConstructionSite"));
        player.position = start;
        EngineHost.Run(1.5f);
        player.position = start;
        EngineHost.Run(30f);
        Assert.Single(Game.Run("find HenHouse").Split('\n'), line => line.StartsWith("HenHouse1"));
        Assert.Equal(1, Manager.Get<PlaceableManager>().GetByName("HenHouse").currentOwned);
    }

    [Fact]
    public void CancelRefundsTheCost()
    {
        Game.Play();
        int coins = Coins();
        Game.Run("click Build");
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Game.Run("click cancel");
        EngineHost.Run(0.5f);
        Assert.Equal(coins, Coins());
        Assert.DoesNotContain("ConstructionSite(Clone)", Game.Run("find ConstructionSite"));
    }

    [Fact]
    public void MarketSellsItemsForCoins()
    {
        Game.Play();
        int coins = Coins();
        Game.Run("click Build");
        Game.Run("click tabMARKET");
        MarketplaceItem wood = System.Array.Find(Object.FindObjectsOfType<MarketplaceItem>(), row => row.nameText.text == "Wood");
        wood.ChangeSellAmount(3);
        wood.acceptButton.onClick.Invoke();
        Assert.Equal(2, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Wood"));
        Assert.Equal(coins + 3 * 2, Coins());
    }

    // Past the first pages (after the given walk), a cottage bought from its tab and its site moved ahead.
    static void BuyCottage(params string[] walk)
    {
        Game.Play();
        Game.ClosePages();
        foreach (string step in walk)
        {
            Game.Run(step);
        }
        Game.Run("click Build");
        EngineHost.Run(0.2f);
        Game.Run("click CategoryBuildings");
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Game.Run("stick 0 1 1");
    }

    // Each site's skip works: the tower's too, after the cottage's site and its module are gone.
    [Fact]
    public void AVideoSkipsTheBuildingTime()
    {
        BuyCottage();
        Game.Run("click apply");
        EngineHost.Run(1f);
        Assert.Contains("button skipButton \"Skip 1 Minutes\"", Game.Screen());
        Game.Run("click skipButton");
        EngineHost.Run(1f);
        Assert.Contains("Cottage1", Game.Run("find Cottage"));

        Game.Run("click Build");
        EngineHost.Run(0.2f);
        Game.Run("click CategoryBuildings");
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Game.Run("stick -1 0 0.5");
        Game.Run("click apply");
        EngineHost.Run(1f);
        Game.Run("click skipButton");
        EngineHost.Run(1f);
        Assert.Contains("Tower1", Game.Run("find Tower"));
    }

    // A site's bounds, which placing checks other buildings against, lie around the site, not back to the world's origin.
    [Fact]
    public void ASiteHasItsOwnBounds()
    {
        BuyCottage();
        Game.Run("click apply");
        EngineHost.Run(1f);
        ConstructionSiteSpawningStructure site = Object.FindObjectOfType<ConstructionSiteSpawningStructure>();
        Vector3 size = Manager.Get<PlaceableManager>().GetByName("Cottage").GetCurrentWorldRep().GetSize();
        Assert.True(Vector3.Distance(site.bounds.center, site.transform.position) < 1f && site.bounds.size.magnitude < size.magnitude, site.bounds + " " + site.transform.position);
    }

    [Fact]
    public void LandNotOwnedShowsAPopup()
    {
        BuyCottage("stick -1 0 0.3", "stick 0 1 3.5");
        Game.Run("click apply");
        EngineHost.Run(0.5f);
        Assert.Contains("You don't own this land", Game.Screen());
        Assert.DoesNotContain("ConstructionSite(Clone)", Game.Run("find ConstructionSite"));
        Game.Run("click OK");
        Game.Run("click cancel");
    }

    // Past the first pages, a bench from the catalog placed ahead of the player, or only taken out
    // to place when apply is false.
    static void PlaceBench(bool apply = true)
    {
        Game.Play();
        Game.ClosePages();
        Game.Run("click Catalog");
        EngineHost.Run(0.2f);
        Game.Run("click Bench");
        EngineHost.Run(1f);
        if (!apply)
            return;
        Game.Run("click apply");
        EngineHost.Run(1f);
    }

    // A placed bench picked up again; gives where it stood.
    static string PickUpBench()
    {
        PlaceBench();
        string placed = Game.Run("find Bench");
        Game.Run("drag 820 450 820 300");
        Game.Run("click pickupButton");
        EngineHost.Run(1f);
        return placed;
    }

    [Fact]
    public void CatalogFurnitureIsPlacedAndTakesTheItem()
    {
        PlaceBench();
        Assert.Contains("Bench(Clone)", Game.Run("find Bench"));
        Assert.Equal(1, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Bench"));
    }

    // A building placed over the player's bench asks before it removes it.
    [Fact]
    public void BuildingOverTheBenchAsksFirst()
    {
        PlaceBench();
        Game.Run("click Build");
        EngineHost.Run(0.2f);
        Game.Run("click buildButton");
        EngineHost.Run(1f);
        Game.Run("stick 0 1 0.3");
        Game.Run("click apply");
        EngineHost.Run(0.5f);
        Assert.Contains("Placing this structure will remove exsisting", Game.Screen());
        Assert.Contains("Bench(Clone)", Game.Run("find Bench"));
        Game.Run("click cancelButton");
        Game.Run("click cancel");
    }

    [Fact]
    public void PickedUpFurnitureMovesWithoutTakingAnother()
    {
        string placed = PickUpBench();
        Game.Run("stick 0 -1 0.1");
        EngineHost.Run(0.5f);
        Game.Run("click apply");
        EngineHost.Run(1f);
        Assert.DoesNotContain("button apply", Game.Screen());
        string moved = Game.Run("find Bench");
        Assert.StartsWith("Bench(Clone)", moved);
        Assert.NotEqual(placed, moved);
        Assert.Equal(1, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Bench"));
    }

    // The player's mode changes away from placing, as a tutorial or a ride changes it.
    static void LeavePlacing()
    {
        PlayerController player = WorldSupervisor.instance.GetPlayerScript();
        player.ChangePlayerMode(new PlayerMode());
        player.TryToUpdateGameplay();
        EngineHost.Run(0.5f);
    }

    // A bench from the catalog that is left without apply puts nothing in the world and takes no item.
    [Fact]
    public void CatalogFurnitureLeftWithoutApplyPlacesNothing()
    {
        PlaceBench(false);
        LeavePlacing();
        Assert.Equal("nothing named Bench", Game.Run("find Bench"));
        Assert.Equal(2, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Bench"));
    }

    // A picked up bench left without apply goes back where it stood, after an earlier placing was applied.
    [Fact]
    public void PickedUpFurnitureLeftWithoutApplyGoesBack()
    {
        string placed = PickUpBench();
        LeavePlacing();
        Assert.Equal(placed, Game.Run("find Bench"));
    }

    // Placeables loaded again, as a world change loads them, are the ones the build menu's order holds.
    [Fact]
    public void PlaceablesLoadedAgainAreTheSortedOnes()
    {
        Game.Play();
        Game.ClosePages();
        Game.Run("click Build");
        EngineHost.Run(0.2f);
        Manager.Get<Gameplay.GameCallbacksManager>().Restart();
        PlaceableManager placeables = Manager.Get<PlaceableManager>();
        Assert.NotEqual(-1, placeables.GetPlaceableIndex(placeables.GetByName("HenHouse")));
    }
}
