// The building menus the HUD opens: the build list (BuildingState), the marketplace, the catalog of
// structures placed from the inventory and the Manage screen (with the bank), each with its connector view and rows;
// the market's prices and the catalog's furniture.
using System.Collections.Generic;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class BuildingMenus
    {
        public static void AddStates(GameObject managers, Transform states)
        {
            // What one of each item sells for at the market, eggs first.
            List<MarketSettingsModule.MarketConfig> market = managers.GetComponent<ModelManager>().marketSettings.marketConfigs;
            foreach (string name in new[] { "Egg", "Wood", "Stone", "Metal", "Wheat", "Carrot" })
            {
                if (market.Find(config => config.name == name) == null)
                {
                    market.Add(new MarketSettingsModule.MarketConfig { name = name, price = name == "Metal" ? 5 : 2 });
                }
            }
            CatalogManager catalog = managers.GetComponent<CatalogManager>();
            catalog.catalogStructures = Placeables.Furniture();
            catalog.spriteForCategory = new[] { Data.Sprite("CategoryDecorations"), Data.Sprite("CategoryFurniture"), Data.Sprite("CategoryPlants") };
            Scenes.AddState<BuildingState>(states, BuildingView());
            Scenes.AddState<MarketplaceState>(states, MarketplaceView());
            Scenes.AddState<CatalogState>(states, CatalogView());
            Scenes.AddState<ManagedState>(states, ManagedView());
        }

        // Build: category tabs (generator categories), a row per placeable, the menu tabs.
        static GameObject BuildingView()
        {
            GameObject view = Views.Make<BuildingStateConnector>();
            BuildingStateConnector connector = view.GetComponent<BuildingStateConnector>();
            connector.categoryItemPrefab = Prefab(connector.categoryItemPrefab, Labelled(Views.Make<CategoryItem>()));
            connector.buildingItemPrefab = Prefab(connector.buildingItemPrefab, BuildingItemView());
            TitleFlow.CategoryPanel(view.transform);
            return view;
        }

        // A row: every field a part; the build and construction buttons are objects holding a Button.
        static GameObject BuildingItemView()
        {
            GameObject row = Views.Make<BuildingItem>();
            BuildingItem item = row.GetComponent<BuildingItem>();
            foreach (GameObject holder in new[] { item.buildButton, item.lockedButton, item.constructionButton })
            {
                Button button = (Button)Views.Part(holder.transform, holder.name, typeof(Button));
                button.GetComponentInChildren<Text>().text = holder.name;
            }
            return row;
        }

        // The market: a row per priced item, the menu tabs.
        static GameObject MarketplaceView()
        {
            GameObject view = Views.Make<MarketplaceStateConnector>();
            MarketplaceStateConnector connector = view.GetComponent<MarketplaceStateConnector>();
            connector.marketplaceItemPrefab = Prefab(connector.marketplaceItemPrefab, Views.Make<MarketplaceItem>());
            TitleFlow.CategoryPanel(view.transform);
            return view;
        }

        static GameObject CatalogView()
        {
            GameObject view = Views.Make<CatalogStateConnector>();
            CatalogStateConnector connector = view.GetComponent<CatalogStateConnector>();
            connector.categoryItemPrefab = Prefab(connector.categoryItemPrefab, Labelled(Views.Make<CategoryItem>()));
            connector.catalogItemPrefab = Prefab(connector.catalogItemPrefab, Labelled(Views.Make<CatalogItem>()));
            return view;
        }

        // Manage: a row per built placeable with five stars (each with its lit child) and its costs.
        static GameObject ManagedView()
        {
            GameObject view = Views.Make<ManagedStateConnector>();
            ManagedStateConnector connector = view.GetComponent<ManagedStateConnector>();
            GameObject row = Views.Make<ManagedItem>();
            ManagedItem item = row.GetComponent<ManagedItem>();
            item.levelIndicator.stars = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject star = (GameObject)Views.Part(item.levelIndicator.transform, "star" + (i + 1), typeof(GameObject));
                star.AddComponent<Image>();
                ((GameObject)Views.Part(star.transform, "full", typeof(GameObject))).AddComponent<Image>().sprite = Data.Sprite("Star");
                item.levelIndicator.stars[i] = star;
            }
            // The upgrade text is the upgrade button's label; the button is hidden with its panel at the highest level.
            item.button.transform.Find("Text").gameObject.SetActive(false);
            item.upgradeText.transform.SetParent(item.button.transform, false);
            item.button.transform.SetParent(item.upgradablePanel.transform, false);
            item.costItemPrefab = Prefab(item.costItemPrefab, Views.Make<UpgradeCostItem>());
            connector.managedItemPrefab = Prefab(connector.managedItemPrefab, row);
            connector.blende.SetActive(false);
            // The bank the passive income fills: its button shows the banked coins and collects them.
            ((Button)Views.Part(view.transform, "bankButton", typeof(Button))).gameObject.AddComponent<BankCollectButton>();
            // Beside it, the bank's coin stacks (shown by how full it is) and the earnings: coins and each resource's total.
            BankAnimationScript bank = (BankAnimationScript)Views.Part(view.transform, "bank", typeof(BankAnimationScript));
            for (int i = 0; i < bank.coinStacks.Length; i++)
            {
                bank.coinStacks[i] = (GameObject)Views.Part(bank.transform, "coinStack" + (i + 1), typeof(GameObject));
                bank.coinStacks[i].AddComponent<Image>().sprite = Data.Sprite("Coin");
            }
            EarningIndicator earnings = (EarningIndicator)Views.Part(view.transform, "earningIndicator", typeof(EarningIndicator));
            earnings.softCurrencyImage = (Image)Views.Part(earnings.transform, "softCurrencyImage", typeof(Image));
            earnings.softCurrencyImage.sprite = Data.Sprite("Coin");
            earnings.earningsText = (Text)Views.Part(earnings.transform, "earningsText", typeof(Text));
            earnings.resourceImage = (Image)Views.Part(earnings.transform, "resourceImage", typeof(Image));
            earnings.resourceValueText = (Text)Views.Part(earnings.transform, "resourceValueText", typeof(Text));
            Button close = (Button)Views.Part(view.transform, "CloseButton", typeof(Button));
            close.gameObject.AddComponent<CloseButton>();
            return view;
        }

        // A row (a category tab, a catalog item) whose button is labelled with the icon the game gives it.
        static GameObject Labelled(GameObject row)
        {
            row.AddComponent<IconLabel>();
            return row;
        }

        // Replaces the child the view builder made for a prefab field by a prefab of its own.
        static GameObject Prefab(GameObject child, GameObject prefab)
        {
            child.transform.SetParent(null, false);
            return prefab;
        }
    }

    // Labels a row's button with the name of the icon the game gave the row, so rows are told apart.
    public class IconLabel : MonoBehaviour
    {
        void Start()
        {
            GetComponentInChildren<Button>().GetComponentInChildren<Text>().text = GetComponentInChildren<Image>().sprite.name;
        }
    }
}
