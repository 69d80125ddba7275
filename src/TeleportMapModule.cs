/*
 * Drives the map panel's teleport button. When a region is chosen and the player holds teleport
 * scrolls, a click moves the player there, spends one scroll and enters the teleportation state.
 * With no scrolls, the click offers a rewarded ad that grants more. Scroll and reward counts are
 * read live from the item manager and ad settings on every access, so Refresh must run after any
 * change to keep the text and ad icon current. Selection arrives through OnPolygonSelected, which
 * stores the id the button uses and shows or hides the whole module.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common.Managers;
using UnityEngine.UI;
using Menu;
using Common.Managers.States;

public class TeleportMapModule : MapModule {
    public Text teleportText;
    public Image teleportImage;
    public Button teleportButton;
    /// <summary>
    /// -1 means no region is chosen, and the button does nothing until OnPolygonSelected stores a
    /// real id.
    /// </summary>
    private int selectedPolygonId;

    public static int teleportNum {
        get {
            return Manager.Get<global::Equipment.ItemManager>().playerItems.ItemCount("scroll.teleportation");
        }
    }
    /// <summary>
    /// The cast to int truncates a fractional config value, so 3.9 gives 3 scrolls.
    /// </summary>
    public static int buyCount {
        get {
            return (int)Manager.Get<ModelManager>().adRewardsSettings.GetConfigForName("teleports").value;
        }
    }

    /// <summary>
    /// Blocks repeated ad requests. WaitToShowAd clears it four real-time seconds after a request,
    /// whether or not the ad was watched; a panel hidden meanwhile waits again when shown.
    /// </summary>
    bool canClick = true;
    void OnEnable() {
        if (!canClick) {
            StartCoroutine(WaitToShowAd());
        }
    }
    public override void Init() {
        base.Init();
        this.selectedPolygonId = -1;

        this.Refresh(this.selectedPolygonId);
        // The scroll count is read when the click happens, not when the listener is added.
        this.teleportButton.onClick.AddListener(() => {
            this.OnTeleportButtonClick(TeleportMapModule.teleportNum);
        });
    }
    public void OnBiomSelected() {
        if (teleportNum > 0) {
            teleportText.text = Manager.Get<TranslationsManager>().GetText("map.teleport.selected", "Tap here to teleport!");
        }
    }
    public virtual void Refresh(int polygonId) {
        if (teleportNum > 0) {
            teleportText.text = Manager.Get<TranslationsManager>().GetText("map.teleport", "Tap anywhere to teleport");
            teleportImage.gameObject.SetActive(false);
        } else {
            teleportText.text = string.Format(Manager.Get<TranslationsManager>().GetText("map.teleport.ads", "Watch ad to get {0} teleports"), buyCount);
            teleportImage.gameObject.SetActive(true);
        }
        // With a selection, OnBiomSelected replaces the plain prompt, but only while scrolls are
        // held.
        if (polygonId >= 0) {
            OnBiomSelected();
        }
    }
    private void OnTeleportButtonClick(int numberOfTeleports) {
        if (selectedPolygonId < 0) {
            return;
        }
        if (numberOfTeleports > 0) {
            // The player is placed first and one scroll is spent afterwards. The stat records
            // whether the target is the world's starting polygon.
            TeleportInfo teleport = new TeleportInfo(GetMapPositionFromPolygon(selectedPolygonId), 0f);
            TeleportPlayer(teleport);
            Manager.Get<global::Equipment.ItemManager>().playerItems.DecreaseItem("scroll.teleportation", 1);
            new LowPolyStatSender.TeleportStat(WorldSupervisor.instance.GetWorldConfig().startingPolygonId == this.selectedPolygonId);
        } else {
            WatchVideoForTeleport(null);
        }
        // Updates the text for the new count. After an ad, the reward callback refreshes again
        // once the scrolls are added.
        this.Refresh(this.selectedPolygonId);
    }
    private void TeleportPlayer(TeleportInfo teleport) {
        // The player object is moved before the state change, and the state's callback pops back
        // to GameplayState when it finishes.
        teleport.ApplyOnGameObject(WorldSupervisor.instance.GetPlayerObject());
        Manager.Get<StateMachineManager>().PushState<TeleporationState>(
            new TeleporationState.TeleportationStartParameter(
                () => {
                    Manager.Get<StateMachineManager>().PopStatesUntil<GameplayState>();
                },
                2.5f
            )
        );
    }
    private void WatchVideoForTeleport(Action onSuccess) {
        if (!canClick) {
            return;
        }
        canClick = false;
        StartCoroutine(WaitToShowAd());
        if (Application.isEditor) {
            OnTeleportWatchedAdd();
        } else {
            AdsHandler.TryToShowRewardedVideo((watched) => {
                if (watched) {
                    this.OnTeleportWatchedAdd();
                    if (onSuccess != null) {
                        onSuccess();
                    }
                }
            });
        }
    }
    IEnumerator WaitToShowAd() {
        // The wait uses real time, so a paused timeScale does not delay re-enabling clicks.
        yield return new WaitForSecondsRealtime(4);
        canClick = true;
    }

    private void OnTeleportWatchedAdd() {
        Manager.Get<Equipment.ItemManager>().playerItems.AddItem("scroll.teleportation", buyCount, 1);
        this.Refresh(this.selectedPolygonId);
        new LowPolyStatSender.AdRequestStat(LowpolyAdReason.GET_TELEPORTS, 0);
    }

    public override void OnPolygonSelected(int polygonId, bool isOwned) {
        selectedPolygonId = polygonId;
        // While chunks are sold, an unowned region hides the panel, so teleporting is offered only
        // for owned regions. Otherwise every selection shows it.
        if (Manager.Contains<SoftCurrencyManager>() && Manager.Get<SoftCurrencyManager>().chunksSold && !isOwned) {
            this.OnHide();
        } else {
            this.OnShow();
        }
    }

    public virtual void OnShow() {
        this.gameObject.SetActive(true);
    }

    public virtual void OnHide() {
        this.gameObject.SetActive(false);
    }
}
