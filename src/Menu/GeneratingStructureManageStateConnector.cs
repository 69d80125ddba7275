/*
 * The view of the generators' list: one CategoryItem tab per category that has buildings in this
 * world, and the GeneratingManagedItem rows of the chosen category (the first one at start).
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States.UI;
using UnityEngine;

namespace Menu
{
    /// <summary>
    /// Init builds the tabs and the first category's rows once. ShowCategory rebuilds the rows on
    /// each tab click. Refresh only updates rows that already exist, and the state calls it from
    /// every UpdateState.
    /// </summary>
    public class GeneratingStructureManageStateConnector : UIConnector
    {
        public GameObject categoryItemPrefab;
        public Transform categoriesHolder;
        public GameObject managedItemPrefab;
        public Transform itemsHolder;
        public GameObject emptyListInfo;
        public UnityEngine.UI.Button closeButton;

        /// <summary>
        /// These lists are the only handles on the spawned tabs and rows. ShowCategory walks them
        /// to mark the chosen tab and to destroy the old rows.
        /// </summary>
        private List<CategoryItem> categoryItems = new List<CategoryItem>();
        private List<GeneratingManagedItem> managedItems = new List<GeneratingManagedItem>();

        public void Init()
        {
            PassiveResourceGeneratorsManager generators = Manager.Get<PassiveResourceGeneratorsManager>();
            // first stays true until a category with at least one building in this world gets a
            // tab. That category is shown at once, and a first still true after the loop means no
            // tab was added.
            bool first = true;
            foreach (PlaceableTypes type in Enum.GetValues(typeof(PlaceableTypes)))
            {
                // A category with no built placeable in the current world gets no tab. For
                // example, three categories with buildings in other worlds only give no tabs at
                // all.
                if (GetPlaceables(generators, type).Count == 0)
                {
                    continue;
                }
                GameObject categoryObject = Instantiate(categoryItemPrefab, categoriesHolder);
                CategoryItem categoryItem = categoryObject.GetComponent<CategoryItem>();
                // ShowCategory is handed to the tab as its callback, and the tab passes back its
                // own type.
                categoryItem.Init(type, ShowCategory);
                categoryItems.Add(categoryItem);
                if (first)
                {
                    // ShowCategory runs after the tab is added to categoryItems, so the tab being
                    // added is found and marked clicked.
                    ShowCategory(type);
                    first = false;
                }
            }
            if (emptyListInfo != null)
            {
                // The empty-list info shows only when no category had a building here, and it is
                // hidden otherwise.
                emptyListInfo.SetActive(first);
            }
        }

        private List<ResourceGeneratingPlaceable> GetPlaceables(PassiveResourceGeneratorsManager generators, PlaceableTypes type)
        {
            List<ResourceGeneratingPlaceable> inWorld = generators.GetPlaceablesForWorld(WorldSupervisor.instance.worldName);
            // Keeps the category's built placeables that also appear in this world's list, in the
            // category list's order.
            return generators.GetBuiltPlaceablesForCategory(type).FindAll(placeable => inWorld.Contains(placeable));
        }

        public void ShowCategory(PlaceableTypes type)
        {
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
            // Old rows are destroyed and the list cleared before new ones are made, so Refresh
            // never reaches a destroyed row.
            foreach (GeneratingManagedItem item in managedItems)
            {
                Destroy(item.gameObject);
            }
            managedItems.Clear();
            // The placeables are fetched again on each click, so a switch shows the current set.
            foreach (ResourceGeneratingPlaceable placeable in GetPlaceables(Manager.Get<PassiveResourceGeneratorsManager>(), type))
            {
                GameObject row = Instantiate(managedItemPrefab, itemsHolder);
                GeneratingManagedItem managedItem = row.GetComponent<GeneratingManagedItem>();
                managedItem.Init(placeable);
                managedItems.Add(managedItem);
            }
        }

        public void Refresh()
        {
            foreach (GeneratingManagedItem item in managedItems)
            {
                item.Refresh();
            }
        }
    }
}
