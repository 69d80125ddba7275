// The marketplace: every item the market settings price, with the player's count; the player
// picks how many to sell and gets the coins.
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class MarketplaceState : LowPolyState<MarketplaceStateConnector>
    {
        /// <summary>
        /// Kept from StartTabScreen so GetBuildButton can find the build tab. It is null when the
        /// view has no panel, and GetBuildButton then returns null.
        /// </summary>
        private CategoryPanelScript categoryPanel;

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            categoryPanel = MenuCategoryNavigation.StartTabScreen(connector, connector.closeButton, typeof(MarketplaceState));
            // One row is made per market config, in config order.
            connector.Init(Manager.Get<ModelManager>().marketSettings.marketConfigs);
        }

        public override void UpdateState()
        {
            base.UpdateState();
            // Refreshing on every update keeps the owned counts current after items change
            // elsewhere.
            connector.Refresh();
        }

        /// <summary>
        /// Tutorials get the first row's buttons from these getters, or null when the settings list
        /// no items.
        /// </summary>
        public GameObject GetFirstPlusButton()
        {
            return connector.marketplaceItems.Count > 0 ? connector.marketplaceItems[0].plusButton.gameObject : null;
        }

        public GameObject GetFirstAcceptButton()
        {
            return connector.marketplaceItems.Count > 0 ? connector.marketplaceItems[0].acceptButton.gameObject : null;
        }

        public GameObject GetBuildButton()
        {
            return MenuCategoryNavigation.GetCategoryButton(categoryPanel, CategoryState.BUILD);
        }
    }

    public class MarketplaceStateConnector : UIConnector
    {
        public GameObject marketplaceItemPrefab;
        public Transform itemParent;
        public Button closeButton;

        /// <summary>
        /// Public so the state's getters can reach the first row. Only Init fills it.
        /// </summary>
        public List<MarketplaceItem> marketplaceItems = new List<MarketplaceItem>();

        public void Init(List<MarketSettingsModule.MarketConfig> configs)
        {
            foreach (MarketSettingsModule.MarketConfig config in configs)
            {
                // Passing false keeps the row's local layout under the parent instead of its world
                // position.
                GameObject newItem = Instantiate(marketplaceItemPrefab, itemParent, false);
                MarketplaceItem marketplaceItem = newItem.GetComponent<MarketplaceItem>();
                // The item is looked up by the config's name. When the lookup gives null, the row
                // shows the config name without an item icon.
                Item item = Manager.Get<ItemManager>().itemContrainer.GetItem(config.name);
                // Each row gets its config's unit price. It computes the total from the chosen
                // amount and pays coins when accept is pressed.
                marketplaceItem.Init(config.name, item, config.price);
                marketplaceItems.Add(marketplaceItem);
            }
        }

        public void Refresh()
        {
            foreach (MarketplaceItem item in marketplaceItems)
            {
                item.Refresh();
            }
        }
    }
}
