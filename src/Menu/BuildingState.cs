// The build screen: the placeables the player can build, in a tab per PlaceableTypes (or in one
// list when there are no resource generating placeables). Build pays the coins and starts the
// placing of the placeable's current world representation as a construction site; the
// construction button skips building time for a rewarded video.
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    /// <summary>
    /// Build screen state: the connector builds the tabs and rows, and this state supplies the two
    /// row actions, refreshes the rows each frame and exposes buttons for other code to find.
    /// </summary>
    public class BuildingState : LowPolyState<BuildingStateConnector>
    {
        /// <summary>
        /// Kept from StartTabScreen so GetMarketButton can look up the market tab; null when the
        /// view has no CategoryPanelScript.
        /// </summary>
        private CategoryPanelScript categoryPanel;

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            // Wires the close button back to gameplay and presses this state's tab before the
            // connector builds its rows.
            categoryPanel = MenuCategoryNavigation.StartTabScreen(connector, connector.closeButton, typeof(BuildingState));
            connector.Init(OnBuild, OnFinishBuild);
        }

        public override void UpdateState()
        {
            base.UpdateState();
            // Each frame every shown BuildingItem row gets its Refresh call.
            connector.Refresh();
        }

        public GameObject GetMarketButton()
        {
            // Null when there is no category panel or no tab opens the market.
            return MenuCategoryNavigation.GetCategoryButton(categoryPanel, CategoryState.MARKET);
        }

        public GameObject GetFirstBuildButton()
        {
            // Null when the shown list has no rows.
            return connector.GetFirstBuildButton();
        }

        private void OnBuild(PlaceableObject placeable)
        {
            // A placeable whose CanBuild fails stops here: a text popup whose only action pops it
            // again, and no coins are asked for.
            if (!placeable.CanBuild())
            {
                string text = Manager.Get<TranslationsManager>().GetText("error.requiredtobuild", "Build the required buildings first");
                Manager.Get<StateMachineManager>().PushState<GenericPopupState>(GenericPopupState.GenericPopupStart.OnlyTextAndActions(text, () => Manager.Get<StateMachineManager>().PopState()));
                return;
            }
            // The callback holds the steps that follow the payment: leave the menu stack, then
            // start placing a frame later.
            Manager.Get<SoftCurrencyManager>().TryToBuySomething(placeable.softCurrencyCost, () =>
            {
                MenuCategoryNavigation.BackToGameplay();
                StartCoroutine(EnablePlacingNextFrame(placeable));
            });
        }

        // The gameplay state is back on top before the placing module asks it to show.
        private System.Collections.IEnumerator EnablePlacingNextFrame(PlaceableObject placeable)
        {
            yield return new WaitForEndOfFrame();
            // Unlike the catalog, which passes null and false, this passes the placeable itself
            // and true.
            placeable.GetCurrentWorldRep().OnEnablePlacing(placeable, true);
        }

        private void OnFinishBuild(PlaceableObject placeable)
        {
            // The skip runs only when the callback reports true; false leaves the construction as
            // it is.
            AdsHandler.TryToShowRewardedVideo((bool seen) =>
            {
                if (seen)
                {
                    Manager.Get<PlaceableManager>().OnObjectSkipButton(placeable);
                }
            });
        }
    }

    /// <summary>
    /// Builds the category tabs and one BuildingItem row per placeable, and rebuilds the rows on
    /// each tab switch.
    /// </summary>
    public class BuildingStateConnector : UIConnector
    {
        public GameObject categoryItemPrefab;
        public Transform categoryParent;
        public GameObject buildingItemPrefab;
        public Transform itemParent;
        public Button closeButton;

        /// <summary>
        /// Both actions are stored because ShowPlaceables hands them to every row it creates, on
        /// tab switches too.
        /// </summary>
        private Action<PlaceableObject> buildAction;
        private Action<PlaceableObject> finishBuildAction;
        private List<CategoryItem> categoryItems = new List<CategoryItem>();
        private List<BuildingItem> buildingItems = new List<BuildingItem>();

        public void Init(Action<PlaceableObject> buildAction, Action<PlaceableObject> finishBuildAction)
        {
            this.buildAction = buildAction;
            this.finishBuildAction = finishBuildAction;
            // Read here only for the single-list fallback when no tab is made.
            PlaceableObject[] sorted = Manager.Get<PlaceableManager>().GetSortedPlaceables();
            List<PlaceableTypes> categories = new List<PlaceableTypes>();
            // Tabs appear only when a PassiveResourceGeneratorsManager is registered, one per
            // PlaceableTypes value that has at least one placeable, in enum order.
            if (Manager.Contains<PassiveResourceGeneratorsManager>())
            {
                foreach (PlaceableTypes type in Enum.GetValues(typeof(PlaceableTypes)))
                {
                    if (GetPlaceables(type).Count > 0)
                    {
                        categories.Add(type);
                    }
                }
            }
            foreach (PlaceableTypes type in categories)
            {
                GameObject newCategory = Instantiate(categoryItemPrefab, categoryParent, false);
                CategoryItem categoryItem = newCategory.GetComponent<CategoryItem>();
                categoryItem.Init(type, ShowCategory);
                categoryItems.Add(categoryItem);
            }
            // The first tab is shown; with no tabs, all sorted placeables share one list.
            if (categories.Count > 0)
            {
                ShowCategory(categories[0]);
            }
            else
            {
                ShowPlaceables(new List<PlaceableObject>(sorted));
            }
        }

        public void ShowCategory(PlaceableTypes type)
        {
            // Only the tab of the chosen type is drawn clicked.
            foreach (CategoryItem categoryItem in categoryItems)
            {
                if (categoryItem.placeableType == type)
                {
                    categoryItem.SetClicked();
                }
                else
                {
                    categoryItem.SetUnclicked();
                }
            }
            List<PlaceableObject> placeables = new List<PlaceableObject>();
            placeables.AddRange(GetPlaceables(type));
            ShowPlaceables(placeables);
        }

        // A tab's placeables: the generators of its type; the other buildings under Buildings.
        private List<PlaceableObject> GetPlaceables(PlaceableTypes type)
        {
            // Each call copies the sorted array afresh. A ResourceGeneratingPlaceable shows only
            // under its own placeableType; any other placeable shows only when the type is
            // Buildings.
            return new List<PlaceableObject>(Manager.Get<PlaceableManager>().GetSortedPlaceables()).FindAll(placeable => placeable is ResourceGeneratingPlaceable ? ((ResourceGeneratingPlaceable)placeable).placeableType == type : type == PlaceableTypes.Buildings);
        }

        private void ShowPlaceables(List<PlaceableObject> placeables)
        {
            // Old rows are destroyed first, so switching tabs replaces the list instead of adding
            // to it.
            foreach (BuildingItem item in buildingItems)
            {
                Destroy(item.gameObject);
            }
            buildingItems.Clear();
            foreach (PlaceableObject placeable in placeables)
            {
                GameObject newItem = Instantiate(buildingItemPrefab, itemParent, false);
                BuildingItem buildingItem = newItem.GetComponent<BuildingItem>();
                buildingItem.Init(placeable, buildAction, finishBuildAction);
                buildingItems.Add(buildingItem);
            }
        }

        public void Refresh()
        {
            foreach (BuildingItem item in buildingItems)
            {
                item.Refresh();
            }
        }

        public GameObject GetFirstBuildButton()
        {
            // GetFirstBuildButton and BuildingState.GetFirstBuildButton return this; null when the
            // list is empty.
            return buildingItems.Count > 0 ? buildingItems[0].buildButton : null;
        }
    }
}
