/*
 * The view of one resource-generating building: its name, level, stock ("have/capacity") and time
 * to the next item; one fuel bar per item it needs, whose refill button uses one such item from the
 * bag or, with none, offers a rewarded video that fills all; "generate now" (rewarded video) turns
 * the fuel left into items at once; collect puts the items into the bag; upgrade pays coins and
 * starts the upgrade timer, and "upgrade now" (rewarded video) ends it; close pops the state.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States.UI;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class GeneratingStructureStateConnector : UIConnector
    {
        public Text structureName;
        public Image structureIcon;
        public Image generatedItemIcon;
        public Text generatedCounter;
        public Text nextTickTimer;
        public PlaceableLevelIndicator levelIndicator;

        public GameObject fuelBarPrefab;
        public Transform fuelBarsHolder;

        public Button collectButton;
        public Button generateNowButton;
        public Button upgradeButton;
        public Text upgradeCostText;
        public Button upgradeNowButton;
        public Text upgradeTimer;
        public Button closeButton;

        /// <summary>
        /// Init sets this, and Refresh does nothing while it is still null.
        /// </summary>
        private ResourceGeneratingPlaceable placeable;
        /// <summary>
        /// There is one bar per entry of itemsNeededToWork, in that order. Index 0 is the bar whose
        /// button GetFirstRefillButton returns.
        /// </summary>
        private List<BuildingFuelBar> fuelBars = new List<BuildingFuelBar>();

        public void Init(ResourceGeneratingPlaceable placeable)
        {
            this.placeable = placeable;
            WorldRepresentation representation = placeable.GetCurrentWorldRep();
            // Without a world representation, the name and icon keep whatever the prefab holds.
            if (representation != null)
            {
                structureName.text = representation.GetTranslatedName();
                structureIcon.sprite = representation.GetIcon();
            }
            generatedItemIcon.sprite = placeable.generatedItem != null ? placeable.generatedItem.GetImageRep() : null;
            levelIndicator.SetMaxLevel(placeable.maxLevel);

            foreach (Item fuel in placeable.itemsNeededToWork)
            {
                GameObject barObject = Instantiate(fuelBarPrefab, fuelBarsHolder);
                BuildingFuelBar bar = barObject.GetComponent<BuildingFuelBar>();
                BuildingRefillButton refillButton = barObject.GetComponentInChildren<BuildingRefillButton>();
                // Each bar's refill action captures its own fuel item, so clicking a bar refills
                // that item only.
                bar.Init(fuel, refillButton, true, () => Refill(fuel));
                if (refillButton.itemIcon != null)
                {
                    refillButton.itemIcon.sprite = fuel.GetImageRep();
                }
                fuelBars.Add(bar);
            }

            collectButton.onClick.AddListener(Collect);
            generateNowButton.onClick.AddListener(GenerateNow);
            upgradeButton.onClick.AddListener(Upgrade);
            upgradeNowButton.onClick.AddListener(UpgradeNow);
            closeButton.onClick.AddListener(() => Manager.Get<StateMachineManager>().PopState());
            // Refreshing here shows the right values before the state's first UpdateState.
            Refresh();
        }

        public GameObject GetFirstRefillButton()
        {
            return fuelBars.Count > 0 ? fuelBars[0].refillButton.button.gameObject : null;
        }

        public void Refresh()
        {
            if (placeable == null)
            {
                return;
            }
            bool upgrading = placeable.IsBeingUpgraded();
            levelIndicator.SetLevel(placeable.currentLevel);
            generatedCounter.text = placeable.currentGeneratedAmount + "/" + placeable.currentCapacity;

            // The int cast drops the fraction of the seconds, so 59.9 seconds left counts as 59.
            TimeSpan time = ((int)placeable.GetSecondsToNextTick()).SecondsToTimeSpan();
            // A full store replaces the countdown with the limit text. For example, 10/10 shows
            // LIMIT REACHED! while 9/10 shows the time to the next item.
            if (placeable.currentGeneratedAmount >= placeable.currentCapacity)
            {
                nextTickTimer.text = Manager.Get<TranslationsManager>().GetText("placeable.full", "LIMIT REACHED!");
            }
            else
            {
                nextTickTimer.text = string.Format(Manager.Get<TranslationsManager>().GetText("next.in", "NEXT IN {0:00}:{1:00}:{2:00}"), time.Hours, time.Minutes, time.Seconds);
            }

            foreach (BuildingFuelBar bar in fuelBars)
            {
                float fill;
                // TryGetValue leaves fill at 0 when the item has no entry, so that bar shows as
                // empty.
                placeable.itemToCurrentFillValue.TryGetValue(bar.itemUsed, out fill);
                bar.SetProgress(fill);
            }

            // Collect and generate now are hidden while an upgrade runs, whatever the stock or
            // fuel.
            collectButton.gameObject.SetActive(placeable.CanGather() && !upgrading);
            generateNowButton.gameObject.SetActive(placeable.IsFueledUp() && !upgrading);

            // An upgrade is offered only below the max level and with a cost of zero or more. A
            // negative cost means no upgrade button.
            bool canUpgrade = placeable.currentLevel < placeable.maxLevel && placeable.upgradeCost >= 0;
            upgradeButton.gameObject.SetActive(canUpgrade && !upgrading);
            upgradeCostText.text = string.Empty + placeable.upgradeCost;
            // While upgrading, the upgrade button gives way to upgrade-now and the timer. Both
            // follow the same flag, so exactly one of the two shows.
            upgradeNowButton.gameObject.SetActive(upgrading);
            TimeSpan upgradeTime = ((int)placeable.GetTimeLeftToUpgrade()).SecondsToTimeSpan();
            upgradeTimer.gameObject.SetActive(upgrading);
            upgradeTimer.text = string.Format("{0:00}:{1:00}:{2:00}", upgradeTime.Hours, upgradeTime.Minutes, upgradeTime.Seconds);
        }

        private void Refill(Item fuel)
        {
            float fill;
            placeable.itemToCurrentFillValue.TryGetValue(fuel, out fill);
            // Clicking a bar that is already full does nothing: no item is used and no ad is asked
            // for.
            if (fill >= 1f)
            {
                return;
            }
            PlayerItems playerItems = Manager.Get<ItemManager>().playerItems;
            // One item from the bag refuels just this fuel and is saved at once. The ad path is
            // reached only when the bag holds none of this item.
            if (playerItems.ItemCount(fuel) > 0)
            {
                playerItems.DecreaseItem(fuel.itemName, 1);
                placeable.Refuel(fuel);
                placeable.Save();
                return;
            }
            // A successful video refills every fuel, not just the clicked one. The stat below is
            // sent when the video is requested, whatever its result.
            AdsHandler.TryToShowRewardedVideo(success =>
            {
                if (success)
                {
                    placeable.RefillAll();
                    placeable.Save();
                }
            });
            new LowPolyStatSender.AdRequestStat(LowpolyAdReason.REFILL_NOW_BUTTON);
        }

        private void Collect()
        {
            placeable.OnGather();
        }

        private void GenerateNow()
        {
            // Only a successful video turns the remaining fuel into items and saves. The stat is
            // sent when the video is asked for.
            AdsHandler.TryToShowRewardedVideo(success =>
            {
                if (success)
                {
                    placeable.ProduceAllWithFuel();
                    placeable.Save();
                }
            });
            new LowPolyStatSender.AdRequestStat(LowpolyAdReason.COLLECT_NOW_BUTTON);
        }

        private void Upgrade()
        {
            // The upgrade and its stat run only inside the callback handed to TryToBuySomething
            // along with the cost.
            Manager.Get<SoftCurrencyManager>().TryToBuySomething(placeable.upgradeCost, () =>
            {
                placeable.TryToUpgrade();
                new LowPolyStatSender.BuildingBoughtStat(placeable.currentLevel, placeable.placeableName, "productive", placeable.upgradeCost);
            });
        }

        private void UpgradeNow()
        {
            AdsHandler.TryToShowRewardedVideo(success =>
            {
                if (success)
                {
                    placeable.UpgradeNow();
                }
            });
            new LowPolyStatSender.AdRequestStat(LowpolyAdReason.UPGRADE_NOW_BUTTON);
        }
    }
}
