/*
 * Builds a UI list of upgradeable placeable objects and handles their upgrade clicks. Init runs
 * once and starts a coroutine on the state machine manager that instantiates one row per object,
 * one per frame, and only after all rows exist wires the build button to switch to the building
 * state. Each row calls back into OnUpgradeClick, which checks the player's item counts against
 * the next level's costs, spends them, upgrades the object, reports stats and refreshes; otherwise
 * it pushes a not-enough-resources popup. Refresh does nothing until Init has been called.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class ManagedStateConnector : UIConnector
    {
        public GameObject managedItemPrefab;
        public GameObject itemParent;
        public GameObject blende;
        public Button buildButton;

        /// <summary>
        /// Rows created so far; Refresh walks this list, so rows still waiting in the coroutine are
        /// not refreshed yet.
        /// </summary>
        private List<ManagedItem> managedItems = new List<ManagedItem>();
        private PlayerBar playerBar;
        /// <summary>
        /// Set by the first Init so later calls neither start a second coroutine nor create
        /// duplicate rows.
        /// </summary>
        private bool initialized;

        public void EnableEventEater(bool enable)
        {
            blende.SetActive(enable);
        }

        public void Init(List<PlaceableObject> placeableObjects)
        {
            if (!initialized)
            {
                initialized = true;
                // The coroutine runs on the manager's component, so deactivating this object does
                // not stop it.
                Manager.Get<StateMachineManager>().StartCoroutine(CreateItems(placeableObjects));
            }
        }

        private IEnumerator CreateItems(List<PlaceableObject> placeableObjects)
        {
            for (int i = 0; i < placeableObjects.Count; i++)
            {
                CreateItem(placeableObjects[i]);
                // Spreads instantiation over frames: with 10 objects the list fills over 10
                // frames.
                yield return new WaitForEndOfFrame();
            }

            buildButton.onClick.AddListener(() =>
            {
                Manager.Get<StateMachineManager>().SetState<BuildingState>();
            });
        }

        public void CreateItem(PlaceableObject item)
        {
            GameObject newItem = GameObject.Instantiate(managedItemPrefab);
            ManagedItem managedItem = newItem.GetComponent<ManagedItem>();
            managedItem.Init(item, OnUpgradeClick);

            newItem.transform.SetParent(itemParent.transform);
            newItem.transform.localScale = Vector3.one;
            managedItems.Add(managedItem);
        }

        public void Refresh()
        {
            if (!initialized) return;

            for (int i = 0; i < managedItems.Count; i++)
            {
                managedItems[i].Refresh();
            }

            // The PlayerBar is looked up on the first Refresh that lacks it; that call does not
            // refresh the bar, the next one does.
            if (playerBar)
                playerBar.Refresh(RuntimePlayerState.GetBarInfo());
            else
                playerBar = GetComponentInChildren<PlayerBar>();
        }

        public void OnUpgradeClick(PlaceableObject placeable)
        {
            var costToUpgrade = placeable.GetCostsForNextLevel();
            var settings = Manager.Get<ModelManager>().placeableSettings;
            var resource = Mathf.CeilToInt(placeable.resourceValue
                * (settings.GetResourceValueMultiplier() * (placeable.currentLevel + 1))) -
                Mathf.CeilToInt(placeable.resourceValue
                * (settings.GetResourceValueMultiplier() * (placeable.currentLevel)));

            var enough = true;
            // Every cost is checked before anything is spent, so one short item leaves the
            // inventory untouched.
            foreach (var cost in costToUpgrade)
            {
                if (Manager.Get<Equipment.ItemManager>().playerItems.ItemCount(cost.item.itemName) < cost.cost)
                {
                    enough = false;
                }
            }

            if (enough)
            {
                // Counts taken before spending let spentWood, spentMetal and spentStone be derived
                // as differences afterwards.
                var oldWood = Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Wood");
                var oldMetal = Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Metal");
                var oldStone = Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Stone");

                foreach (var cost in costToUpgrade)
                {
                    Manager.Get<Equipment.ItemManager>().playerItems.DecreaseItem(cost.item.itemName, cost.cost);
                    Debug.LogError(cost.item.itemName);
                }
                var spentWood = oldWood - Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Wood");
                var spentMetal = oldMetal - Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Metal");
                var spentStone = oldStone - Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Stone");
                
                placeable.Upgrade(Manager.Get<ModelManager>().placeableSettings.GetResourceValueMultiplier());

                Manager.Get<StatsManager>().PlaceableUpgraded();
                // Reports the new level, the remaining and spent amounts of each of the three
                // resources, and the soft currency cost.
                new LowPolyStatSender.LowpolyPlaceableBought(placeable.placeableName, placeable.currentLevel, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Wood"), spentWood, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Stone"), spentStone, Manager.Get<Equipment.ItemManager>().playerItems.ItemCount("Metal"), spentMetal, placeable.softCurrencyCost);
                Refresh();
            }
            else
            {
                // The popup's only action pops it off the state stack.
                Manager.Get<StateMachineManager>().PushState<GenericPopupState>(GenericPopupState.GenericPopupStart.OnlyTextAndActions(Manager.Get<TranslationsManager>().GetText("error.notenoughresources", "You don't have the required resources to buy this."), () => { Manager.Get<StateMachineManager>().PopState(); }));
            }

        }
    }
}
