/*
 * The bank that passive income pays into (PassiveIncomeController.AddIncome every second, and the
 * income earned while the game was closed). It fills up to bankLimit; collecting moves the whole
 * coins into the SoftCurrencyManager balance and keeps the fraction. The banked value is kept in
 * PlayerPrefs under a separate key for each world.
 */
using Common.Managers;
using UnityEngine;

public class CurrencyBankManager : Manager
{
    private const string PREFS_KEY_BANK = "currencybank.value";

    public float bankLimit = 1000f;

    string bankKey
    {
        get
        {
            if (Manager.Contains<WorldManager>())
            {
                return Manager.Get<WorldManager>().currentWorld.world.worldName + PREFS_KEY_BANK;
            }
            return PREFS_KEY_BANK;
        }
    }

    public float bankedReal
    {
        get
        {
            return PlayerPrefs.GetFloat(bankKey, 0f);
        }
        private set
        {
            PlayerPrefs.SetFloat(bankKey, value);
        }
    }

    public int bankedAmount
    {
        get
        {
            return Mathf.FloorToInt(bankedReal);
        }
    }

    public bool limitReached
    {
        get
        {
            return bankedReal >= bankLimit;
        }
    }

    public void OnBankChange(float change)
    {
        bankedReal = Mathf.Clamp(bankedReal + change, 0f, bankLimit);
    }

    public void OnCollect()
    {
        int amount = bankedAmount;
        if (amount <= 0)
        {
            return;
        }
        bankedReal -= amount;
        PlayerPrefs.Save();
        Manager.Get<SoftCurrencyManager>().OnCurrencyChange(amount);
    }
}
