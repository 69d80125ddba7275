// One row of the marketplace: an item, how many the player has, how many to sell (plus and minus,
// up to the count held) and what they bring; accept sells them for coins.
using Common.Managers;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class MarketplaceItem : MonoBehaviour
    {
        public Image icon;
        public Text nameText;
        public Text ownedText;
        public Text sellAmountText;
        public Text priceText;
        public Button plusButton;
        public Button minusButton;
        public Button acceptButton;

        /// <summary>
        /// itemName is the key for counting and selling. The Item object passed to Init only
        /// supplies the icon and the shown name.
        /// </summary>
        private string itemName;
        private int price;
        /// <summary>
        /// Kept within 0..owned by both ChangeSellAmount and Refresh.
        /// </summary>
        private int sellAmount;

        public void Init(string itemName, Item item, int price)
        {
            this.itemName = itemName;
            this.price = price;
            if (item != null)
            {
                icon.sprite = item.GetImageRep();
                icon.preserveAspect = true;
                nameText.text = item.GetName();
            }
            else
            {
                // When no Item was found, the raw name is shown and the prefab's icon is left in
                // place.
                nameText.text = itemName;
            }
            plusButton.onClick.AddListener(() => ChangeSellAmount(1));
            minusButton.onClick.AddListener(() => ChangeSellAmount(-1));
            acceptButton.onClick.AddListener(Sell);
            Refresh();
        }

        private int GetOwned()
        {
            return Manager.Get<ItemManager>().playerItems.ItemCount(itemName);
        }

        public void ChangeSellAmount(int change)
        {
            // With 3 owned and 3 chosen, plus gives Clamp(4, 0, 3) = 3. Minus at 0 stays 0.
            sellAmount = Mathf.Clamp(sellAmount + change, 0, GetOwned());
            Refresh();
        }

        public void Sell()
        {
            int owned = GetOwned();
            // The amount is capped again against the current count, since the bag may have changed
            // after the last Refresh.
            int amount = Mathf.Min(sellAmount, owned);
            if (amount <= 0)
            {
                return;
            }
            // For example, 4 items at price 15 bring 60 coins.
            int coins = amount * price;
            Manager.Get<ItemManager>().playerItems.DecreaseItem(itemName, amount);
            Manager.Get<SoftCurrencyManager>().OnCurrencyChange(coins);
            // The stat gets the count held before the sale.
            new LowPolyStatSender.MarketSellStat(amount, itemName, owned, price, coins);
            sellAmount = 0;
            Refresh();
        }

        public void Refresh()
        {
            int owned = GetOwned();
            // If items left the bag elsewhere, the chosen amount shrinks to match. For example, 5
            // chosen with 2 left becomes 2.
            sellAmount = Mathf.Min(sellAmount, owned);
            ownedText.text = owned.ToString();
            sellAmountText.text = sellAmount.ToString();
            priceText.text = (sellAmount * price).ToString();
            // Accept is enabled only while at least one item is chosen.
            acceptButton.interactable = sellAmount > 0;
        }
    }
}
