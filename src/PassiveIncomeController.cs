/*
 * Works out passive income per second from owned placeables and credits it to CurrencyBankManager.
 * It pays both on a one-second timer and as a lump sum for time away, using a timestamped JSON
 * record in PlayerPrefs.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Utils;
using UnityEngine;

public class PassiveIncomeController
{
    [System.Serializable]
    public class SavedIncome
    {
        public float incomePerSecond;

        public double savedTimeStamp;
    }

    /// <summary>
    /// This single key holds the one saved income record.
    /// </summary>
    public const string INCOME_PREFS_KEY = "Passive.income.saved.";

    public List<PlaceableObject> objectsToEvaluate;

    private float _incomePerSecond;

    /// <summary>
    /// Every read runs Evaluate again and overwrites _incomePerSecond.
    /// </summary>
    public float incomePerSecond => Evaluate();

    public PassiveIncomeController(List<PlaceableObject> list)
    {
        objectsToEvaluate = list;
    }

    public float Evaluate()
    {
        float earningPower = 0f;
        foreach (PlaceableObject item in objectsToEvaluate)
        {
            // Placeables without a resource type add nothing.
            if (item.resourceType != null)
            {
                // For example, 3 owned × value 10 × multiplier 1.5 adds 45 earning power, which is
                // then scaled by the per-second setting.
                earningPower += item.currentOwned * item.resourceValue * item.resourceType.earningPowerMultiplier;
            }
        }
        _incomePerSecond = earningPower * Manager.Get<ModelManager>().placeableSettings.GetEarningPowerPerSecond();
        return _incomePerSecond;
    }

    public void AddIncome()
    {
        // Schedules the next one-second "passiveIncome" timer. Each call credits the current rate
        // once.
        Manager.Get<TimerManager>().SetTimer("passiveIncome", 1f, false, true);
        if (Manager.Contains<CurrencyBankManager>())
        {
            Manager.Get<CurrencyBankManager>().OnBankChange(Evaluate());
        }
    }

    public void LoadIncome()
    {
        float income = 0f;
        string json = PlayerPrefs.GetString(INCOME_PREFS_KEY);
        if (json.IsNOTNullOrEmpty())
        {
            SavedIncome savedIncome = JsonUtility.FromJson<SavedIncome>(json);
            // A negative gap, from a clock set back, is clamped to zero. For example, saved at
            // 1000, now 1600 at rate 2 gives 1200.
            float secondsPassed = Mathf.Clamp((float)(Misc.GetTimeStampDouble() - savedIncome.savedTimeStamp), 0f, float.MaxValue);
            income = secondsPassed * savedIncome.incomePerSecond;
        }
        // The bank is notified even when nothing was saved, with an income of 0.
        if (Manager.Contains<CurrencyBankManager>())
        {
            Manager.Get<CurrencyBankManager>().OnBankChange(income);
        }
    }

    public void SaveIncome()
    {
        SavedIncome savedIncome = new SavedIncome();
        // Stores the rate at save time, so offline earnings use that rate.
        savedIncome.incomePerSecond = incomePerSecond;
        savedIncome.savedTimeStamp = Misc.GetTimeStampDouble();
        PlayerPrefs.SetString(INCOME_PREFS_KEY, JsonUtility.ToJson(savedIncome));
        PlayerPrefs.Save();
    }
}
