using Common.Managers;
using Menu;
using UnityEngine;
using Xunit;

public class IncomeTests
{
    // The cottage counted as built, as a finished construction site counts it.
    static PlaceableObject OwnCottage()
    {
        PlaceableObject cottage = Manager.Get<PlaceableManager>().GetByName("Cottage");
        Manager.Get<PlaceableManager>().ObjectPlaced(cottage.GetCurrentWorldRep(), false);
        Manager.Get<PlaceableManager>().RecalculateAllValues();
        return cottage;
    }

    [Fact]
    public void IncomeFillsTheBankAndCollectPaysIt()
    {
        Game.Play();
        OwnCottage();
        EngineHost.Run(10f);
        CurrencyBankManager bank = Manager.Get<CurrencyBankManager>();
        Assert.InRange(bank.bankedAmount, 8, 11);
        int coins = Manager.Get<SoftCurrencyManager>().softCurrency;
        int banked = bank.bankedAmount;
        Manager.Get<StateMachineManager>().PushState<ManagedState>();
        EngineHost.Run(0.2f);
        Game.Run("click bankButton");
        Assert.Equal(coins + banked, Manager.Get<SoftCurrencyManager>().softCurrency);
    }

    [Fact]
    public void BankStopsAtItsLimit()
    {
        Game.Play();
        Manager.Get<CurrencyBankManager>().bankLimit = 5f;
        OwnCottage();
        EngineHost.Run(10f);
        Assert.Equal(5, Manager.Get<CurrencyBankManager>().bankedAmount);
    }

    [Fact]
    public void UpgradeTakesItemsAndRaisesTheLevel()
    {
        Game.Play();
        PlaceableObject cottage = OwnCottage();
        Manager.Get<StateMachineManager>().PushState<ManagedState>();
        EngineHost.Run(0.5f);
        Assert.Contains("Cottage1", Game.Screen());
        Object.FindObjectOfType<ManagedItem>().button.onClick.Invoke();
        Assert.Equal(2, cottage.currentLevel);
        Assert.Equal(0, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Wood"));
        Object.FindObjectOfType<ManagedItem>().button.onClick.Invoke();
        Assert.Equal(2, cottage.currentLevel);
        Assert.Contains("GenericPopupState", Game.Screen());
    }
}
