/*
 * Base for the menu states. On start and on unfreeze it sets Time.timeScale from GetTimescaleValue
 * (0 unless overridden), requests a banner and puts the FPS reporter into interface mode. Every
 * update it hides the banner when the state disallows banners or ads are removed. It parents the
 * connector prefab on top of the shared canvas. It also offers helpers to show an ad and to pop
 * the state and then run an action.
 */
using System.Collections;
using Common.Managers;
using Common.Managers.States.UI;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;
using System;
using BrarimexCommon;
using UnityEngine.EventSystems;
using BrarimexCore;

namespace Menu
{
    public class LowPolyState<T>: UIConnectedState<T> where T : UIConnector
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);

            Time.timeScale = GetTimescaleValue();
            TryToShowBanner();
            SetFPSMode(GameMode.Interface);

        }

        protected override void InitConnector()
        {
            // Passing false keeps the prefab's layout relative to the canvas instead of preserving
            // its world position.
            instantiatedPrefab.transform.SetParent(Manager.Get<Common.Managers.CanvasManager>().canvas.transform, false);
            // Making it the last sibling draws it above the canvas's other children.
            instantiatedPrefab.transform.SetAsLastSibling();
        }

        protected void SetFPSMode(GameMode mode)
        {
            FPSStatReporter reporter;
            // The FPS reporter is optional; when none is available, the mode change is skipped.
            if (Manager.Get<StatsManager>().TryToGetReporter(out reporter))
            {
                reporter.SetGameMode(mode);
            }
        }

        protected virtual bool ShowsBanner
        {
            get
            {
                return true;
            }
        }

        public virtual float GetTimescaleValue()
        {
            return 0.0f;
        }

        public override void UnfreezeState()
        {
            base.UnfreezeState();
            Time.timeScale = GetTimescaleValue();
            TryToShowBanner();
            SetFPSMode(GameMode.Interface);
        }

        public override void UpdateState()
        {
            base.UpdateState();

            // Checked every frame, so a change in IsAdsFree takes effect without restarting the
            // state.
            if (ShowsBanner == false || MonoBehaviourSingleton<AdUnlockHandler>.get.IsAdsFree)
                AdsHandler.HideBanner();
        }

        private void TryToShowBanner()
        {
            if (MonoBehaviourSingleton<AdUnlockHandler>.get.IsAdsFree == false && ShowsBanner == true)
            {
                AdsHandler.TryToShowBanner();
                Debug.Log("trying to show banner");
            }
        }
        public void ShowAdOrRateUs(string contextName)
        {
            // Shows no ad during the tutorial; TutorialManager may be absent, so Contains is
            // checked first.
            if (Manager.Contains<TutorialManager>() && Manager.Get<TutorialManager>().isInTutorial)
                return;

            if (MonoBehaviourSingleton<AdUnlockHandler>.get.IsAdsFree == false)
            {
                AdsHandler.TryToShowVideo(contextName);

                // The Android bridge exists only on Android builds.
                if (SymbolsHelper.isAndroid)
                    new AndroidJavaClass("com.crazy.craft.Ads").CallStatic("showInterstitial", "intervalitem");
            }
        }

        public void WatchVideoRewarded(string tag, Action<bool> onWatched)
        {
            if (onWatched != null)
                onWatched(true);
        }

        public void CloseAndPerformActionAync(Action action)
        {
            Manager.Get<StateMachineManager>().PopState();
            // The action runs at the end of the frame, after the pop has been issued.
            StartCoroutine(WaitForChangeState(action));
        }

        IEnumerator WaitForChangeState(Action action)
        {
            yield return new WaitForEndOfFrame();
            if (action != null)
            {
                action();
            }
        }
    }
}
