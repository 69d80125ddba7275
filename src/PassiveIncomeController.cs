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

    public const string INCOME_PREFS_KEY = "Passive.income.saved.";

    public List<PlaceableObject> objectsToEvaluate;

    private float _incomePerSecond;

    public float incomePerSecond => Evaluate();

    public PassiveIncomeController(List<PlaceableObject> list)
    {
        objectsToEvaluate = list;
    }

    public float Evaluate()
    {
        float num = 0f;
        foreach (PlaceableObject item in objectsToEvaluate)
        {
            if (item.resourceType != null)
            {
                num += item.currentOwned * item.resourceValue * item.resourceType.earningPowerMultiplier;
            }
        }
        _incomePerSecond = num * Manager.Get<ModelManager>().placeableSettings.GetEarningPowerPerSecond();
        return _incomePerSecond;
    }

    public void AddIncome()
    {
        Manager.Get<TimerManager>().SetTimer("passiveIncome", 1f, false, true);
        if (Manager.Contains<CurrencyBankManager>())
        {
            Manager.Get<CurrencyBankManager>().OnBankChange(Evaluate());
        }
    }

    public void LoadIncome()
    {
        float num = 0f;
        string @string = PlayerPrefs.GetString(INCOME_PREFS_KEY);
        if (@string.IsNOTNullOrEmpty())
        {
            SavedIncome savedIncome = JsonUtility.FromJson<SavedIncome>(@string);
            float num2 = Mathf.Clamp((float)(Misc.GetTimeStampDouble() - savedIncome.savedTimeStamp), 0f, float.MaxValue);
            num = num2 * savedIncome.incomePerSecond;
        }
        if (Manager.Contains<CurrencyBankManager>())
        {
            Manager.Get<CurrencyBankManager>().OnBankChange(num);
        }
    }

    public void SaveIncome()
    {
        string key = INCOME_PREFS_KEY;
        SavedIncome savedIncome = new SavedIncome();
        savedIncome.incomePerSecond = incomePerSecond;
        savedIncome.savedTimeStamp = Misc.GetTimeStampDouble();
        PlayerPrefs.SetString(key, JsonUtility.ToJson(savedIncome));
        PlayerPrefs.Save();
    }
}
