/*
 * Runs a menu state that asks the player to watch a number of rewarded video ads, counting them
 * down and leaving the state when the count reaches zero. StartState copies the start parameter
 * into fields, wires the connector's watch and return buttons, and hooks a text visitor that
 * formats the remaining count into the counter label. A watch tap disables the button, shows a
 * waiting overlay for one frame, then asks AdsHandler for a rewarded video. The result arrives in
 * RewardedAdShowCallback, which ignores it unless this state is still current, while UpdateState
 * hides the overlay once the wait deadline passes.
 */
using Common.Managers;
using Common.Managers.States;
using Common.Waterfall;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Menu
{
    public class WatchAdsState : LowPolyState<WatchAdsStateConnector>
    {
        // NOTE: dont forget to edit start functions if parameter properties are added or changed
        public class WatchAdsStateStartParameter : StartParameter
        {
            public int adsToWatch = 0;
            public Action onAdWatched = null;
            public Action onReturn = null;
            public LowpolyAdReason adReason = LowpolyAdReason.Unknown;
        }

        private int adsToWatch = 0;
        private Action onAdWatched = null;
        private Action onReturn = null;

        private LowpolyAdReason adReason;

        private TranslateText translateText;

        private const float CALLBACK_TIME_OUT = 5.0f;
        /// <summary>
        /// True between showing the overlay and the deadline check in UpdateState; realtime is
        /// used, so the deadline still passes when the time scale is zero.
        /// </summary>
        private bool waitingForAdCallback = false;
        private float callbackTimeoutTime;

        public WatchAdsState() : base()
        {
        }

        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);

            WatchAdsStateStartParameter parameters = parameter as WatchAdsStateStartParameter;
            adsToWatch = parameters.adsToWatch;
            onAdWatched = parameters.onAdWatched;
            onReturn = parameters.onReturn;
            adReason = parameters.adReason;

            connector.onWatchButtonClicked = OnWatch;
            connector.onReturnButtonClicked = OnReturn;

            translateText = connector.adsCounter.GetComponent<TranslateText>();
            // The visitor reads the adsToWatch field on each refresh, so ForceRefresh alone
            // updates the label; the localized text is expected to hold a {0} placeholder for the
            // count.
            translateText.AddVisitor((string text) =>
            {
                text = string.Format(text, adsToWatch);
                return text;
            });

            UpdateAdsCounter(adsToWatch);
        }

        private void OnWatch()
        {
            connector.watchButton.interactable = false;

            StartCoroutine(ShowOverlayAndTryToWatch());
        }

        private IEnumerator ShowOverlayAndTryToWatch()
        {
            ShowOverlayAndStartWaiting();

            // Waiting one frame lets the overlay render before the ad is requested.
            yield return new WaitForEndOfFrame();

            AdsHandler.TryToShowRewardedVideo(RewardedAdShowCallback);
        }

        private void OnReturn()
        {
            onReturn();

            Manager.Get<StateMachineManager>().PopState();
        }

        public override void UpdateState()
        {
            base.UpdateState();

            // Only this deadline hides the overlay; the ad callback re-enables the button but
            // leaves the overlay to this check.
            if (waitingForAdCallback && Time.realtimeSinceStartup > callbackTimeoutTime)
            {
                HideOverlayAndEndWaiting();
            }
        }

        private void ShowOverlayAndStartWaiting()
        {
            connector.waitingOverlayGameObject.SetActive(true);

            waitingForAdCallback = true;
            callbackTimeoutTime = Time.realtimeSinceStartup + CALLBACK_TIME_OUT;
        }

        private void HideOverlayAndEndWaiting()
        {
            connector.waitingOverlayGameObject.SetActive(false);

            waitingForAdCallback = false;

            connector.watchButton.interactable = true;
            connector.gameObject.SetActive(true);
        }

        private void RewardedAdShowCallback(bool adWatched)
        {
            // A callback arriving after the player left this state is dropped, so no reward or
            // count change reaches another screen.
            if (Manager.Get<StateMachineManager>().IsCurrentStateA<WatchAdsState>())
            {
                if (adWatched)
                {
                    onAdWatched();
                    WatchedDesiredAd();
                }
                connector.watchButton.interactable = true;
            }
        }

        private void UpdateAdsCounter(int adsToWatch)
        {
            translateText.ForceRefresh();
        }

        // This is going to be set up for a single ad counter
        private void WatchedDesiredAd()
        {
            TrackAdStats();

            // Example: starting at 2, the first watched ad leaves 1 and refreshes the label, and
            // the second reaches 0 and calls OnReturn, which fires onReturn and pops the state.
            adsToWatch--;

            if (adsToWatch <= 0)
            {
                OnReturn();
            }
            else
            {
                UpdateAdsCounter(adsToWatch);
            }
        }

        private void TrackAdStats()
        {
            // This has to be extended when more than 1 ad reasons exist
            new LowPolyStatSender.AdRequestStat(adReason);
        }
    }
}
