/*
 * Drives one management row for a ResourceGeneratingPlaceable, showing its level, generated count,
 * timers and buttons to upgrade, refill, collect or sow. Init wires the buttons and forces a first
 * Refresh. After that, Refresh is meant to be called repeatedly and does real work only every half
 * second of unscaled time. Each pass rewrites the timers, compares cached visibility flags with
 * the placeable to decide whether to redraw, and sends fields (GrowingResourceGenerator) through a
 * separate sown and harvest path. The ad and purchase buttons share a two-second click lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using Common.Utils.Tests;
using Structure;
using Equipment;

namespace Menu
{
    public class GeneratingManagedItem : MonoBehaviour
    {
        /// <summary>
        /// red tints the toRepaint images for an unsown field, and orange for a sown or grown one.
        /// </summary>
        public Color red;
        public Color orange;
        #region Inspector

        public Image placeableIcon;

        public Image generatedItem;

        public PlaceableLevelIndicator levelIndicator;

        public Text placeableName;

        public Text nextTickTimer;

        public Text currentGeneratedCounter;

        public Text upgradeCostText;

        public PlaceableTypes placeableType;

        public Button upgradeButton;

        public Button refillNowButton;

        public Button collectNowButton;

        public Button sowNowButton;

        public Text upgradeTimer;

        public Button upgradeNowButton;

        #endregion

        #region Fields
        /// <summary>
        /// Set by Init and read by nearly every other method, so they must not run before Init.
        /// </summary>
        private ResourceGeneratingPlaceable placeable;
        public ResourceGeneratingItemNotification notification;
        /// <summary>
        /// Cleared by each ad or purchase button and restored by WaitToShowAd two seconds later,
        /// which blocks repeated taps.
        /// </summary>
        private bool canClick = true;

        #endregion

        #region UpdatingFields

        /// <summary>
        /// Seconds of unscaled time between full refreshes; timer counts down to the next one.
        /// </summary>
        private float updateFrequency = 0.5f;

        private float timer;

        /// <summary>
        /// The shouldShow flags keep the last computed button visibility, and a difference from a
        /// new computation triggers RefreshNormal.
        /// </summary>
        private bool shouldShowCollect;

        private bool shouldShowRefill;

        private bool shouldShowUpgrade;

        private bool shouldShowSowNow;

        private bool isBeingUpgraded;

        private bool isSown;

        private int currentLevel = 1;

        /// <summary>
        /// objectsUpgradeActive are shown while an upgrade is in progress, and
        /// objectsUpgradeInactive are shown otherwise.
        /// </summary>
        public GameObject[] objectsUpgradeActive;
        public GameObject[] objectsUpgradeInactive;
        public Image[] toRepaint;
        private bool isField;
        public void Init(ResourceGeneratingPlaceable placeable)
        {
            this.placeable = placeable;

            notification.Hide();

            // A field gets a sow button instead of an upgrade button and is cached in field for
            // the field-only paths.
            isField = placeable is GrowingResourceGenerator;
            if(isField)
                field = placeable as GrowingResourceGenerator;

            placeableIcon.sprite = placeable.GetCurrentWorldRep().GetIcon();

            generatedItem.sprite = placeable.generatedItem == null ? null : placeable.generatedItem.GetImageRep();

            placeableName.text = placeable.GetCurrentWorldRep().GetTranslatedName();

            upgradeButton.onClick.AddListener(delegate () { UpgradeButton(); });

            upgradeNowButton.onClick.AddListener(delegate () { UpgradeNowButton(); });

            collectNowButton.onClick.AddListener(delegate () { CollectNowButton(); });

            refillNowButton.onClick.AddListener(delegate () { RefillNowButton(); });

            sowNowButton.onClick.AddListener(delegate () { SowNowButton(); });

            this.placeableType = placeable.placeableType;

            levelIndicator.SetMaxLevel(placeable.maxLevel);

            currentLevel = placeable.currentLevel;

            levelIndicator.SetLevel(currentLevel);

            this.sowNowButton.gameObject.SetActive(isField);
            this.upgradeButton.gameObject.SetActive(!isField);
            // The timer starts full, so the first unforced Refresh waits half a second after the
            // forced one.
            timer = updateFrequency;

            Refresh(true);
        }

        /// <summary>
        /// Recomputes collect, refill and upgrade visibility, stores the new values and returns
        /// true if any of them changed. The refill test reads the collect button's live active
        /// state, set on an earlier pass, so refill can appear only while collect is hidden.
        /// </summary>
        private bool HasAnythingChanged()
        {
            bool changed = false;

            bool showCollect = placeable.CanGather() && !placeable.IsBeingUpgraded();
            changed = changed || shouldShowCollect != showCollect;
            shouldShowCollect = showCollect;
            

            bool showRefill = !isField && !collectNowButton.gameObject.activeSelf &&
                         !placeable.IsFueledUp() && !placeable.IsBeingUpgraded();

            changed = changed || shouldShowRefill != showRefill;
            shouldShowRefill = showRefill;

            


            // Upgrade is offered below max level and not while an upgrade is running; fields never
            // show it.
            bool showUpgrade = !isField &&
                         placeable.currentLevel != placeable.maxLevel && !placeable.IsBeingUpgraded();
            changed = changed || shouldShowUpgrade != showUpgrade;
            shouldShowUpgrade = showUpgrade;
            return changed;
        }

        /// <summary>
        /// Returns true when the sown state or collect visibility changed. It also writes
        /// shouldShowCollect, which HasAnythingChanged has usually just updated, so on its own a
        /// collect change rarely registers here.
        /// </summary>
        private bool HasAnythingChangedForField()
        {
            bool changed = false;

            bool isSown = field.seedSown != null;
            changed = changed || this.isSown != isSown;
            this.isSown = isSown;

            bool showCollect = placeable.CanGather() && !placeable.IsBeingUpgraded();
            changed = changed || this.shouldShowCollect != showCollect;
            this.shouldShowCollect = showCollect;

            return changed;
        }
        public void Refresh(bool force = false)
        {
            // Unforced calls only count the timer down by the frame's unscaled time and return
            // until it reaches zero.
            if (!force && timer > 0)
            {
                timer -= Time.unscaledDeltaTime;
                return;
            }


            var timeToUpgrade = placeable.GetTimeLeftToUpgrade();
            // Seconds are truncated and split into hours, minutes and seconds; for example, 3725.8
            // shows as 01:02:05.
            System.TimeSpan time = TimeSpanExtensions.SecondsToTimeSpan((int)timeToUpgrade);
            upgradeTimer.text = string.Format(Manager.Get<TranslationsManager>().GetText("upgrade.in", "UPGRADE\nREADY IN:\n{0:00}:{1:00}:{2:00}"), time.Hours, time.Minutes, time.Seconds);

            time = TimeSpanExtensions.SecondsToTimeSpan((int)placeable.GetSecondsToNextTick());

            // The countdown is written only below capacity; at capacity RefreshNormal shows the
            // limit message instead.
            if(placeable.currentGeneratedAmount != placeable.currentCapacity)
                nextTickTimer.text = string.Format(Manager.Get<TranslationsManager>().GetText("next.in", "NEXT IN {0:00}:{1:00}:{2:00}"), time.Hours, time.Minutes, time.Seconds);
            if(isField)
            {
                // For a field, the countdown shows only while it is sown and nothing has grown
                // yet, and an unsown field shows the not-sown text.
                if(isSown && field.currentGeneratedAmount <= 0)
                    nextTickTimer.text = string.Format(Manager.Get<TranslationsManager>().GetText("next.in", "NEXT IN {0:00}:{1:00}:{2:00}"), time.Hours, time.Minutes, time.Seconds);
                else if (field.seedSown == null)
                    nextTickTimer.text = Manager.Get<TranslationsManager>().GetText("field.notsown", "NOT SOWN");
            }
            // With force set, the || short-circuits and HasAnythingChanged is not called, so
            // RefreshNormal uses the flags left from the previous computation.
            if (force || HasAnythingChanged())
            {
                RefreshNormal();
            }

            if(isField)
            {
                RefreshField(force);
            }

            // The forced pass from Init leaves the notification as Init hid it; only timed passes
            // update it.
            if (!force)
            {
                CheckNotification();
            }


            // Restarts the countdown and subtracts this frame's time at once.
            timer = updateFrequency;

            timer -= Time.unscaledDeltaTime;
        }

        /// <summary>
        /// Applies the cached flags along with the current level, cost and counter, such as "4/10".
        /// When the amount equals capacity, this replaces the next-tick text that Refresh wrote
        /// with the limit message.
        /// </summary>
        private void RefreshNormal()
        {
            currentLevel = placeable.currentLevel;
            this.levelIndicator.SetLevel(currentLevel);

            SetUpgradeGraphics();

            this.upgradeCostText.text = string.Empty + placeable.upgradeCost;



            collectNowButton.gameObject.SetActive(shouldShowCollect);
            refillNowButton.gameObject.SetActive(shouldShowRefill );
            upgradeButton.gameObject.SetActive(shouldShowUpgrade);

            this.currentGeneratedCounter.text = placeable.currentGeneratedAmount + "/" + placeable.currentCapacity;

            if (placeable.currentGeneratedAmount == placeable.currentCapacity)
            {
                this.nextTickTimer.text = Manager.Get<TranslationsManager>().GetText("placeable.full", "LIMIT REACHED!");
            }
        }

        /// <summary>
        /// Redraws field visuals only when forced or when the sown state changed. An unsown field
        /// gets a red tint, the sow button, a hidden crop image and a blank counter, and a sown
        /// field gets orange with the crop shown. Any grown amount then overrides both with the
        /// ready-to-harvest state.
        /// </summary>
        private void RefreshField(bool force = false)
        {
            bool hasAnythingChanged = HasAnythingChangedForField();
            if (!force && !hasAnythingChanged) return;
            generatedItem.sprite = field.seedSown != null ? field.seedSown.item.GetImageRep() : null;
            if(!isSown)
            {

                nextTickTimer.text = Manager.Get<TranslationsManager>().GetText("field.notsown", "NOT SOWN");
                currentGeneratedCounter.text = string.Empty;
                RepaintImages(red);

                sowNowButton.gameObject.SetActive(true);
                generatedItem.enabled = false;
            }
            else
            {
                RepaintImages(orange);

                generatedItem.enabled = true;
                sowNowButton.gameObject.SetActive(false);
            }
            if(field.currentGeneratedAmount > 0)
            {
                generatedItem.enabled = true;
                sowNowButton.gameObject.SetActive(false);
                RepaintImages(orange);

                nextTickTimer.text = Manager.Get<TranslationsManager>().GetText("field.grown", "READY TO HARVEST");
            }

            collectNowButton.gameObject.SetActive(shouldShowCollect);




        }
        private void SetUpgradeGraphics()
        {
            // Object sets are toggled only when the upgrade state flips. Since isBeingUpgraded
            // starts false, both sets keep their prefab state until an upgrade first begins.
            if (isBeingUpgraded == placeable.IsBeingUpgraded()) return;
            isBeingUpgraded = placeable.IsBeingUpgraded();
            foreach (var activeObject in objectsUpgradeActive)
            {
                activeObject.SetActive(placeable.IsBeingUpgraded());
            }
            foreach (var inactiveObject in objectsUpgradeInactive)
            {
                inactiveObject.SetActive(!placeable.IsBeingUpgraded());
            }

        }

        /// <summary>
        /// Hides the notification while the placeable is generating, and shows it without an icon
        /// when the placeable is fueled but idle. Otherwise it shows the icon of a needed item
        /// whose fill is zero, the last such in itemsNeededToWork order, or no icon if none is
        /// empty.
        /// </summary>
        private void CheckNotification()
        {
            if (placeable.IsGenerating())
            {
                notification.Hide();
                return;
            }

            if (placeable.IsFueledUp())
            {
                notification.Show();
                return;
            }

            Item hungry = null;
            foreach (Item i in placeable.itemsNeededToWork)
            {
                if (placeable.itemToCurrentFillValue[i] == 0)
                    hungry = i;
            }

            if (hungry != null)
            {
                notification.Show(hungry.GetImageRep());
            }
            else
            {
                notification.Show();
            }
        }

        #region Buttons

        /// <summary>
        /// The refill happens only if the rewarded ad succeeds, but the stat is sent when the ad is
        /// requested, whatever the outcome.
        /// </summary>
        public void RefillNowButton()
        {
            if (!canClick) return;
            canClick = false;
            StartCoroutine(WaitToShowAd());
            AdsHandler.TryToShowRewardedVideo(
                (success) =>
                {
                    if (success)
                    {
                        this.placeable.RefillAll();
                    }
                });
            new LowPolyStatSender.AdRequestStat(LowpolyAdReason.REFILL_NOW_BUTTON);
        }

        private IEnumerator WaitToShowAd()
        {
            // Realtime seconds let the lock lift even while the time scale is zero.
            yield return new WaitForSecondsRealtime(2f);
            canClick = true;
        }
        public void UpgradeButton()
        {
            if (!canClick) return;
            canClick = false;
            StartCoroutine(WaitToShowAd());
            // The upgrade and its stat run inside the purchase callback, and the stat reads
            // currentLevel after TryToUpgrade.
            Manager.Get<SoftCurrencyManager>().TryToBuySomething(placeable.upgradeCost, delegate ()
            {
                this.placeable.TryToUpgrade();

                new LowPolyStatSender.BuildingBoughtStat(this.placeable.currentLevel,
                    this.placeable.placeableName, "productive", this.placeable.upgradeCost);
            });
        }

        public void UpgradeNowButton()
        {
            if (!canClick) return;
            canClick = false;
            StartCoroutine(WaitToShowAd());
            // The upgrade is finished immediately only on a successful ad, while the stat is sent
            // on every request.
            AdsHandler.TryToShowRewardedVideo(
                (success) =>
                {
                if (success)
                {
                    this.placeable.UpgradeNow();
                }
                });

            new LowPolyStatSender.AdRequestStat(LowpolyAdReason.UPGRADE_NOW_BUTTON);
        }

        public void CollectNowButton()
        {
            if (!canClick) return;
            canClick = false;
            StartCoroutine(WaitToShowAd());
            // Gathering happens only on a successful ad, while the stat is sent on every request.
            AdsHandler.TryToShowRewardedVideo(
                (success) =>
                {
                    if (success)
                    {
                        this.placeable.OnGather();
                    }
                });
            new LowPolyStatSender.AdRequestStat(LowpolyAdReason.COLLECT_NOW_BUTTON);
        }

        /// <summary>
        /// Pushes the sowing popup state for this field; unlike the other buttons, it does not use
        /// the click lock.
        /// </summary>
        public void SowNowButton()
        {
            Common.Managers.StateMachineManager sm = Manager.Get<Common.Managers.StateMachineManager>();
            var param = new SowingPopupState.SowingPopupStartParameter();
            param.field = placeable as GrowingResourceGenerator;
            
            sm.PushState<SowingPopupState>(param);
        }
        #endregion

        #endregion
        private GrowingResourceGenerator field;

        /// <summary>
        /// Applies the same tint to every image in toRepaint.
        /// </summary>
        private void RepaintImages(Color col)
        {
            foreach (var image in toRepaint)
            {
                image.color = col;
            }
        }
    }
}
