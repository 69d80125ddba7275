/*
 * Tests for passive income. Owning a cottage through the PlaceableManager fills the
 * CurrencyBankManager's bank over time, up to its limit, and the bank button moves what is banked
 * into the coins. Upgrades from the Manage screen spend items. A saved timestamp moved back
 * credits the time away on the next load. Each test starts a fresh game with Game.Play.
 */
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
        // The placement comes first, so the values recalculated next include the cottage.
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
        // At about one coin a second, 10 s gives about 10; the range 8..11 leaves room for frame
        // timing.
        Assert.InRange(bank.bankedAmount, 8, 11);
        int coins = Manager.Get<SoftCurrencyManager>().softCurrency;
        // Both values are read before the bank screen opens, so after collecting, the coins must
        // be exactly the old coins plus what was banked.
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
        // The limit is set before the cottage starts earning: 10 s would give about 10, but the
        // bank holds 5.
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
        Game.ClosePages();
        Game.Run("click Manage");
        EngineHost.Run(0.5f);
        Assert.Contains("Cottage1", Game.Screen());
        // The first row's button is invoked directly. The first upgrade raises the cottage to
        // level 2 and uses up all the Wood. A second press then leaves the level at 2 and shows a
        // popup instead.
        Object.FindObjectOfType<ManagedItem>().button.onClick.Invoke();
        Assert.Equal(2, cottage.currentLevel);
        Assert.Equal(0, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Wood"));
        Object.FindObjectOfType<ManagedItem>().button.onClick.Invoke();
        Assert.Equal(2, cottage.currentLevel);
        Assert.Contains("GenericPopupState", Game.Screen());
    }

    // Quit with a cottage earning 1 a second, 100 s before the game starts again: the bank holds the time away.
    [Fact]
    public void TimeAwayIsCreditedOnLoad()
    {
        Game.Play();
        OwnCottage();
        EngineHost.Broadcast("OnApplicationQuit");
        // Moves the saved income record's timestamp back 100 s, so the next load counts 100 s
        // away.
        PassiveIncomeController.SavedIncome saved = JsonUtility.FromJson<PassiveIncomeController.SavedIncome>(PlayerPrefs.GetString(PassiveIncomeController.INCOME_PREFS_KEY));
        saved.savedTimeStamp -= 100.0;
        PlayerPrefs.SetString(PassiveIncomeController.INCOME_PREFS_KEY, JsonUtility.ToJson(saved));
        PlayerPrefs.Save();
        // This is read after the quit, so the restart must add about 100 to it.
        int banked = Manager.Get<CurrencyBankManager>().bankedAmount;

        Game.Restart();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        // Only 0.1 s of play passes, so nearly all of the gain comes from the time away; the upper
        // end of 105 allows for a little earning in play.
        EngineHost.Run(0.1f);
        Assert.InRange(Manager.Get<CurrencyBankManager>().bankedAmount, banked + 100, banked + 105);
    }

    // Placeables loaded again, as a world change loads them, earn at the same rate as before.
    [Fact]
    public void IncomeKeepsItsRateAfterThePlaceablesLoadAgain()
    {
        Game.Play();
        // Reloads the placeables before the cottage is counted; 10 s must still give about 10
        // coins.
        Manager.Get<Gameplay.GameCallbacksManager>().Restart();
        OwnCottage();
        EngineHost.Run(10f);
        Assert.InRange(Manager.Get<CurrencyBankManager>().bankedAmount, 8, 11);
    }
}
