// The catalog: the structures the player can place from the inventory, in a tab per catalog
// category, each with the count held. Choosing one that the player holds (any in the editor)
// goes back to the game and starts placing it.
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    /// <summary>
    /// Catalog screen state: the connector builds the tabs and rows, and this state decides whether
    /// a chosen structure may be placed, then starts placing it.
    /// </summary>
    public class CatalogState : LowPolyState<CatalogStateConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            // The close button is wired here directly, not through StartTabScreen, so no category
            // panel is pressed for this state.
            connector.closeButton.onClick.AddListener(MenuCategoryNavigation.BackToGameplay);
            connector.Init(OnStructureClicked);
        }

        public override void UpdateState()
        {
            base.UpdateState();
            connector.Refresh();
        }

        private void OnStructureClicked(BaseStructure structure)
        {
            // In the editor every structure passes; elsewhere a held count of zero or less shows a
            // text popup and stops.
            if (!Application.isEditor && Manager.Get<ItemManager>().playerItems.ItemCount(structure.structName) <= 0)
            {
                string text = Manager.Get<TranslationsManager>().GetText("error.noitem", "You don't have this item");
                Manager.Get<StateMachineManager>().PushState<GenericPopupState>(GenericPopupState.GenericPopupStart.OnlyTextAndActions(text, () => Manager.Get<StateMachineManager>().PopState()));
                return;
            }
            // Leaves the menu stack first; placing starts a frame later, once gameplay is back on
            // top.
            MenuCategoryNavigation.BackToGameplay();
            StartCoroutine(EnablePlacingNextFrame(structure));
        }

        private System.Collections.IEnumerator EnablePlacingNextFrame(BaseStructure structure)
        {
            yield return new WaitForEndOfFrame();
            // Passes no placeable and false, unlike the build screen, which passes the placeable
            // and true.
            structure.OnEnablePlacing(null, false);
        }
    }

    /// <summary>
    /// Builds one tab per catalog category and one CatalogItem row per structure of the shown
    /// category.
    /// </summary>
    public class CatalogStateConnector : UIConnector
    {
        public GameObject categoryItemPrefab;
        public Transform categoryParent;
        public GameObject catalogItemPrefab;
        public Transform itemParent;
        public Button closeButton;

        private Action<BaseStructure> clickAction;
        private List<CategoryItem> categoryItems = new List<CategoryItem>();
        /// <summary>
        /// Parallel to categoryItems: categoryTypes[i] is the type of categoryItems[i], which
        /// ShowCategory relies on.
        /// </summary>
        private List<CatalogTypes> categoryTypes = new List<CatalogTypes>();
        private List<CatalogItem> catalogItems = new List<CatalogItem>();

        public void Init(Action<BaseStructure> clickAction)
        {
            this.clickAction = clickAction;
            foreach (CatalogTypes type in Manager.Get<CatalogManager>().GetCategories())
            {
                // The Editor category is skipped outside the editor before either list is filled,
                // so the two lists stay paired.
                if (type == CatalogTypes.Editor && !Application.isEditor)
                {
                    continue;
                }
                GameObject newCategory = Instantiate(categoryItemPrefab, categoryParent, false);
                CategoryItem categoryItem = newCategory.GetComponent<CategoryItem>();
                categoryItem.Init(type, ShowCategory);
                categoryItems.Add(categoryItem);
                categoryTypes.Add(type);
            }
            // The first listed category is shown; with no categories no rows are built.
            if (categoryTypes.Count > 0)
            {
                ShowCategory(categoryTypes[0]);
            }
        }

        public void ShowCategory(CatalogTypes type)
        {
            for (int i = 0; i < categoryItems.Count; i++)
            {
                // Matched by index, so only the chosen category's tab is drawn clicked.
                if (categoryTypes[i] == type)
                {
                    categoryItems[i].SetClicked();
                }
                else
                {
                    categoryItems[i].SetUnclicked();
                }
            }
            // Old rows are destroyed and the list cleared before the new category's rows are
            // built.
            foreach (CatalogItem item in catalogItems)
            {
                Destroy(item.gameObject);
            }
            catalogItems.Clear();
            foreach (BaseStructure structure in Manager.Get<CatalogManager>().GetStructuresForCategory(type))
            {
                GameObject newItem = Instantiate(catalogItemPrefab, itemParent, false);
                CatalogItem catalogItem = newItem.GetComponent<CatalogItem>();
                catalogItem.Init(structure, clickAction);
                catalogItems.Add(catalogItem);
            }
        }

        public void Refresh()
        {
            foreach (CatalogItem item in catalogItems)
            {
                // Each frame every shown CatalogItem row gets its Refresh call.
                item.Refresh();
            }
        }
    }
}
