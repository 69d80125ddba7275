/*
 * Spawns one prefab entry per configured item, plus an optional coin entry placed first, each
 * showing an icon and a count. Item counts are written once at Start. The coin text follows the
 * static SoftCurrencyManager change callback while the component is enabled.
 */
using Common.Managers;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesBar : MonoBehaviour
{
    public GameObject elementPrefab;

    public Equipment.Item[] items;
    public Sprite coinRrepresentation;
    GameObject coinGo;
    public bool spawnCoins = true;

    void Start()
    {
        if (spawnCoins) {
            coinGo = GameObject.Instantiate(elementPrefab, this.transform);
            // GetComponentInChildren takes the first Text and the first Image found in the prefab
            // instance.
            coinGo.GetComponentInChildren<Text>().text = Manager.Get<SoftCurrencyManager>().softCurrency.ToString();
            coinGo.GetComponentInChildren<Image>().sprite = coinRrepresentation;
        }

        foreach(var i in items)
        {
            var ins = GameObject.Instantiate(elementPrefab, this.transform);

            ins.GetComponentInChildren<Text>().text = Manager.Get<ItemManager>().playerItems.ItemCount(i).ToString();
            ins.GetComponentInChildren<Image>().sprite = i.GetImageRep();
        }
    }

    private void OnEnable()
    {
        // The event is static, so the handler is removed again on disable and destroy; it is added
        // only if the manager is registered at enable time.
        if (Manager.Contains<SoftCurrencyManager>())
            SoftCurrencyManager.onCurrencyChangeCallback += OnCurrencyChange;
    }

    private void OnDisable()
    {
        if (Manager.Contains<SoftCurrencyManager>())
            SoftCurrencyManager.onCurrencyChangeCallback -= OnCurrencyChange;
    }

    private void OnDestroy()
    {
        // Removing a handler that is not subscribed has no effect, so this repeats OnDisable
        // without harm.
        if (Manager.Contains<SoftCurrencyManager>())
            SoftCurrencyManager.onCurrencyChangeCallback -= OnCurrencyChange;
    }

    void OnCurrencyChange(int currency, int change)
    {
        if (spawnCoins)
            coinGo.GetComponentInChildren<Text>().text = currency + " ";
    }
}
