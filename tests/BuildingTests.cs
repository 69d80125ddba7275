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
        Game.Run("click MARKET");
        MarketplaceItem wood = System.Array.Find(Object.FindObjectsOfType<MarketplaceItem>(), row => row.nameText.text == "Wood");
        wood.ChangeSellAmount(3);
        wood.acceptButton.onClick.Invoke();
        Assert.Equal(2, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Wood"));
        Assert.Equal(coins + 3 * 2, Coins());
    }
}
