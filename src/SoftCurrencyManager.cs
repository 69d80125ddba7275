/*
 * Holds the player's coin balance in Unity PlayerPrefs, under a separate key for each world. Every
 * change goes through OnCurrencyChange, which raises onCurrencyChangeCallback with the new total
 * and the delta. Purchases check the balance first. By default, a failed purchase offers coins for
 * watching an ad.
 */
using System;

using UnityEngine;

using Common;
using Common.Model;
using Common.Managers;
using Menu;

using Advertisement;

/// <summary>
/// Manager for soft currency
/// </summary>
public class SoftCurrencyManager : Manager
{
    private const string PREFS_KEY_SC = "softcurrency.value";

    /// <summary>
    /// When a WorldManager exists, the world name is put in front of the key, so world "Farm1" uses
    /// "Farm1softcurrency.value" and each world has its own balance.
    /// </summary>
    string softCurrencyKey
    {
        get
        {
            if (Manager.Contains<WorldManager>())
            {
                return Manager.Get<WorldManager>().currentWorld.world.worldName + PREFS_KEY_SC;
            }
            else
            {
                return PREFS_KEY_SC;
            }
        }
    }

    public Sprite currencyIcon;

    public int softCurrency
    {
        get
        {
            // A world with no stored value starts with 500 coins.
            return PlayerPrefs.GetInt(softCurrencyKey, 500);
        }
        private set
        {
            PlayerPrefs.SetInt(softCurrencyKey, value);
        }
    }

    [HideInInspector]
    public static event Action<int, int> onCurrencyChangeCallback;//current, change values

    public bool chunksSold;
    public bool catalogItemsSold;

    /// <summary>
    /// The private setter makes this the only way to change the balance from outside. Pass a
    /// negative value to spend.
    /// </summary>
    public void OnCurrencyChange(int changeValue)
    {
        softCurrency += changeValue;

        if (onCurrencyChangeCallback != null)
        {
            onCurrencyChangeCallback.Invoke(softCurrency, changeValue);
        }
    }
    public void Update()
    {
        if (Input.GetKey(KeyCode.J))
        {
            OnCurrencyChange(1000);
        }
    }

    /// <summary>
    /// On failure, the ad popup opens only when the caller gives no onFail of its own.
    /// </summary>
    public void TryToBuySomething(int price, Action onSuccess, Action onFail = null)
    {
        if (CanIBuyThis(price))
        {
            OnCurrencyChange(-price);
            if (onSuccess != null)
            {
                onSuccess();
            }
        }
        else
        {
            if (onFail != null)
            {
                onFail();
            }
            else
            {
                OpenWatchAdToGetCurrency();
            }
        }
    }

    public void OpenWatchAdToGetCurrency()
    {
        // The float config value is truncated to whole coins and read once, so the text shown and
        // the amount credited always match.
        int coinCount = (int)Manager.Get<ModelManager>().adRewardsSettings.GetConfigForName("softcurrency").value;
        Manager
            .Get<StateMachineManager>()
            .PushState<GetForAdPopupState>(
                new GetForAdPopupState.GetForAdPopupStartParameter
                {
                    mainString = string.Format(
                        Manager.Get<TranslationsManager>().GetText("popup.getcoinsforad.main", "Watch ad to get {0} coins!"),
                        coinCount
                    ).ToUpper(),
                    headerString = Manager.Get<TranslationsManager>().GetText("popup.getcoinsforad.header", "Get More Coins!").ToUpper(),
                    onAdWatched = () =>

                    {
                        // Credits the coins before closing the popup, so listeners see the new
                        // balance first.
                        OnCurrencyChange(coinCount);
                        new LowPolyStatSender.AdRequestStat(LowpolyAdReason.GET_GOLD, 0);
                        Manager.Get<StateMachineManager>().PopState();
                    }
                }
            );
    }

    /// <summary>
    /// An equal balance is enough: 500 coins can buy a 500-coin item, leaving 0.
    /// </summary>
    public bool CanIBuyThis(int cost)
    {
        return softCurrency >= cost;
    }
    public override void Init()
    {

    }
}
