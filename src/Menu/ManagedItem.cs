/*
 * Shows one owned placeable in a management list with its icon, owned count, resource value and
 * level indicator. Below max level it shows an upgrade panel listing the costs of the next level,
 * and at max level a max-level panel. Init fills everything, instantiates one cost entry per cost
 * under costItemsHolder and wires the click callback. Refresh updates the same values on the
 * existing entries without adding or removing any.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using UnityEngine.SocialPlatforms.Impl;

namespace Menu
{
    public class ManagedItem : MonoBehaviour
    {
        #region Fields

        public Image placeableGraphic;

        public Image resourceIcon;

        public Image levelUpResourceIcon;

        public Image exclamationIcon;

        public Button button;

        public Text resourceValueText;

        public Text numberOfItems;

        public Text upgradeText;

        public Text levelUpResourceText;

        public PlaceableLevelIndicator levelIndicator;

        #endregion


        #region UpgradeFields
        public GameObject upgradablePanel;

        public GameObject maxUpgradedPanel;

        public GameObject costItemPrefab;

        public Transform costItemsHolder;

        /// <summary>
        /// Filled by Init in GetCostsForNextLevel order; Refresh matches entries to costs by index.
        /// </summary>
        private List<UpgradeCostItem> costItems = new List<UpgradeCostItem>();

        #endregion

        #region PublicMethods
        private PlaceableObject placeable;

        #region Init

        public void Init(PlaceableObject placeable, System.Action<PlaceableObject> clickAction)
        {
            this.placeable = placeable;

            this.placeableGraphic.sprite = placeable.GetCurrentWorldRep().GetIcon();

            this.placeableGraphic.type = Image.Type.Simple;

            this.placeableGraphic.preserveAspect = true;

            // resourceType must be set here, because both resource icons take its resourceIcon.
            this.resourceIcon.sprite = placeable.resourceType.resourceIcon;

            this.resourceIcon.type = Image.Type.Simple;

            this.resourceIcon.preserveAspect = true;

            this.levelUpResourceIcon.sprite = placeable.resourceType.resourceIcon;

            this.levelUpResourceIcon.type = Image.Type.Simple;

            this.levelUpResourceIcon.preserveAspect = true;

            // For example, 3 owned shows "x3".
            numberOfItems.text = "x" + placeable.currentOwned;

            resourceValueText.text = string.Empty + placeable.resourceValue;

            upgradeText.text = Manager.Get<TranslationsManager>().GetText("manage.upgrade", "UPGRADE").ToUpper();

            levelUpResourceText.text = "+";

            this.levelIndicator.SetMaxLevel(placeable.maxLevel);

            this.levelIndicator.SetLevel(placeable.currentLevel);

            // Below max level only the upgrade panel shows, and at max only the max panel; a level
            // above max shows neither.
            this.upgradablePanel.SetActive(placeable.currentLevel < placeable.maxLevel );

            this.maxUpgradedPanel.SetActive(placeable.currentLevel == placeable.maxLevel );

            List<PlaceableUpgradeCost> costs = placeable.GetCostsForNextLevel();

            CreateCostItems(costs);

            button.onClick.AddListener(delegate ()
            {
                clickAction(placeable);
            });
        }

        /// <summary>
        /// Adds one prefab per cost and fills its icon and amount through UpgradeCostItem. Calling
        /// it again would append further entries rather than replace the old ones.
        /// </summary>
        private void CreateCostItems(List<PlaceableUpgradeCost> costs)
        {
            foreach(var cost in costs)
            {
                GameObject obj = Instantiate(this.costItemPrefab, this.costItemsHolder);

                UpgradeCostItem item = obj.GetComponent<UpgradeCostItem>();

                costItems.Add(item);

                item.resourceIcon.sprite = cost.item.GetImageRep();

                item.resourceCostText.text = string.Empty + cost.cost;
            }
        }
        #endregion

        /// <summary>
        /// Depends on the placeable cached by Init and re-reads all its values on each call.
        /// </summary>
        public void Refresh()
        {
            levelIndicator.SetMaxLevel(placeable.maxLevel);

            levelIndicator.SetLevel(placeable.currentLevel);

            numberOfItems.text = "x" + placeable.currentOwned;

            resourceValueText.text = string.Empty + placeable.resourceValue;

            levelUpResourceText.text = "+";

            upgradablePanel.SetActive(placeable.currentLevel < placeable.maxLevel);

            maxUpgradedPanel.SetActive(placeable.currentLevel == placeable.maxLevel);

            List<PlaceableUpgradeCost> costs = placeable.GetCostsForNextLevel();

            // Only the first min(entries, costs) pairs are updated. With more costs than entries
            // the extra costs are not shown, and spare entries keep their earlier values.
            for(int i = 0; i < costItems.Count && i < costs.Count; i++)
            {
                costItems[i].resourceIcon.sprite = costs[i].item.GetImageRep();

                costItems[i].resourceCostText.text = string.Empty + costs[i].cost;
            }
        }
        #endregion
    }
}
