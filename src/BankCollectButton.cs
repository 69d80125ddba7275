/*
 * Bank collect button. A click calls OnCollect, and every frame the label shows the translated
 * "manage.bank" text with the banked amount, upper-cased. Both do nothing while no
 * CurrencyBankManager is registered.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using BrarimexCommon;

[RequireComponent(typeof(Button))]
public class BankCollectButton : MonoBehaviour {

    Text buttonText;

    void Start () {

        buttonText = GetComponentInChildren<Text>();

        // Clearing the listeners first leaves the collect call as the only one.
        GetComponent<Button>().onClick.RemoveAllListeners();

        GetComponent<Button>().onClick.AddListener(() =>
        {
           if (Manager.Contains<CurrencyBankManager>())
                Manager.Get<CurrencyBankManager>().OnCollect();
        });
    }

    void Update()
    {
        if (Manager.Contains<CurrencyBankManager>())
            buttonText.text = string.Format(Manager.Get<TranslationsManager>().GetText("manage.bank", "Collect: {0}"), Manager.Get<CurrencyBankManager>().bankedAmount).ToUpper();
    }
}
