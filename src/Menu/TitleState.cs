/*
 * Runs the title screen: StartState injects the layout prefab, then a coroutine waits for it to
 * spawn, fills in the button, logo and title slots, and binds the button actions through the
 * connector. After that, UpdateState runs every frame. It shows or hides the remove-ads button and
 * either updates the ads unlock or hides the banner. Play goes through StartGame, an optional
 * world picker, then GoToGame. GoToGame pushes a WaitState overlay whose callback loads the Intro
 * or Gameplay scene additively, then sets the next state. FinishState destroys the spawned extra
 * prefab and unloads the sprites that SetLogo loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers.States;
using Common.Managers;
using Common.Managers.CommonManager;
using Common.Utils;
using Common.Events;
using Common.Settings;
using Common.Localization;
using Common.Localization.Localization;
using Common.Gameplay;
using UnityEngine.SceneManagement;
using Common.Utils.Extension;
using Common.Waterfall;
using Common.Events.Requests;
using Common.Handlers;
using BrarimexCommon;
using Common.Ads;
using Common.Ads.Unlock;
using Common.Crosspromo;
using System.Collections;

namespace Menu
{
    public class TitleState : LowPolyState<TitleStateConnector>
    {
        /// <summary>
        /// Context id passed to AdsHandler.TryToShowVideo when the title state starts.
        /// </summary>
        private const string CONTEXT_ID = "title";
        public GameObject layoutPrefab;
        public GameObject animatedTitleScreen;

        public GameObject removeAdsPrefab;
        public GameObject privacyPolicyPrefab;
        public GameObject sogPrefab;
        public GameObject rateUsPrefab;
        public GameObject logoWithPlayPrefab;
        public GameObject playButtonPrefab;
        public GameObject restoreButtonPrefab;
        public GameObject facebookButtonPrefab;

        /// <summary>
        /// Optional extra prefab spawned on every StartState; the instance kept in spawnedPrefab is
        /// destroyed in FinishState.
        /// </summary>
        public GameObject prefabToSpawn;
        private GameObject spawnedPrefab;
        public bool spawnAnimatedTitleScreenAsRoot = false;

        /// <summary>
        /// When true, a single prefab holding both logo and play button replaces the separate logo
        /// image and play button, and the start button is taken from that prefab.
        /// </summary>
        public bool logoWithPlayButton = false;

        public Sprite backgroundSprite;
        public Sprite logoSprite;

        /// <summary>
        /// Guards GoToGame so repeated play taps start the game scene only once; the coroutine
        /// clears it when the layout is ready.
        /// </summary>
        private bool gamesStarted = false;

        public override void StartState(StartParameter parameter)
        {
            base.StartState(parameter);

            // Layout setup runs in a coroutine because the injected layout instance only exists
            // after the end of the frame.
            StartCoroutine(StartState());

            ShowCrosspromo();

            var showVideo = AdsHandler.TryToShowVideo(CONTEXT_ID, false);
            if(showVideo.adWasShown)
            {
                new LowPolyStatSender.AdRequestStat(LowpolyAdReason.TITLE_INTERSTITIAL, 0);
            }

            if(prefabToSpawn != null)
            {
                spawnedPrefab = UnityEngine.Object.Instantiate(prefabToSpawn);
            }

            // The Android bridge exists only on Android builds, and an ads-free game shows no interstitial.
            if (SymbolsHelper.isAndroid && MonoBehaviourSingleton<AdUnlockHandler>.@get.IsAdsFree == false)
                new AndroidJavaClass("com.crazy.craft.Ads").CallStatic("showInterstitial", "intervalmainmenu");
        }

        private void ShowCrosspromo() 
        {

            Manager.Get<CrosspromoManager>().TryToShowIconAt(Manager.Get<CanvasManager>().canvas, this, new Vector2(1f, 0.5f));

        }

        private void SetPrefabsToInjectors()
        {
            connector.injectedLayout.playButtonPrefab.injectPrefab = playButtonPrefab;
            connector.injectedLayout.rateusButtonPrefab.injectPrefab = rateUsPrefab;
            connector.injectedLayout.seeOtherGamesButtonPrefab.injectPrefab = sogPrefab;
            connector.injectedLayout.removeAdsButtonPrefab.injectPrefab = removeAdsPrefab;
            connector.injectedLayout.privacyPolicyButtonPrefab.injectPrefab = privacyPolicyPrefab;

            SetLogo();
            SetAnimatedTitle();
        }

        public override void UpdateState()
        {
            base.UpdateState();

            // injectedLayout stays null until the start coroutine has waited its first frame, so
            // no per-frame work happens before that.
            if( ! connector.injectedLayout)
            {
                return;
            }

            this.UpdateAdsFreeGameObject();

            // Read after UpdateAdsFreeGameObject, so this reflects the visibility just decided
            // this frame.
            bool removeAdsPrefabActive = connector.injectedLayout.removeAdsButtonPrefab.gameObject.activeSelf;
            if (removeAdsPrefabActive)
            {
                UpdateIsAdsFree();
            }
            else
            {
                // With the remove-ads button hidden, the banner is hidden every frame.
                AdWaterfall.@get.HideBanner();
            }
        }

        public override void FinishState()
        {
            base.FinishState();

            DestroyUtil.DestroyIfNotNull(spawnedPrefab);

            // These sprites came from Resources.Load in SetLogo; unloading them and clearing the
            // fields frees them while the menu is not shown.
            Resources.UnloadAsset(backgroundSprite);
            Resources.UnloadAsset(logoSprite);

            backgroundSprite = null;
            logoSprite = null;
        }

        private void SetLogo()
        {
            // Android loads the default sprites. Other platforms try the _iOS variants first and
            // fall back to the default one for each sprite that is missing.
            if (SymbolsHelper.isAndroid)
            {
                this.backgroundSprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
                this.logoSprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Logo");
            }
            else
            {
                this.backgroundSprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen_iOS");
                this.logoSprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Logo_iOS");

                if(this.backgroundSprite == null)
                {
                    this.backgroundSprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Titlescreen");
                }

                if(this.logoSprite == null)
                {
                    this.logoSprite = Resources.Load<Sprite>("TitleScreen&LoadingResources/_Logo");
                }
            }

            // Turns on the combined logo-and-play slot and turns off the separate logo image and
            // play button. The logo sprite is applied later in the coroutine, once that slot's
            // instance exists.
            if (logoWithPlayButton)
            {
                connector.injectedLayout.logoWithPlayButtonPrefab.gameObject.SetActive(true);
                connector.injectedLayout.logoImage.gameObject.SetActive(false);
                connector.injectedLayout.playButtonPrefab.gameObject.SetActive(false);
                connector.injectedLayout.logoWithPlayButtonPrefab.injectPrefab = logoWithPlayPrefab;
                return;
            }

            connector.injectedLayout.logoWithPlayButtonPrefab.gameObject.SetActive(false);
            connector.injectedLayout.logoImage.gameObject.SetActive(true);
            connector.injectedLayout.playButtonPrefab.gameObject.SetActive(true);
            connector.injectedLayout.playButtonPrefab.injectPrefab = playButtonPrefab;
            connector.injectedLayout.logoImage.sprite = logoSprite;
        }

        private void SetAnimatedTitle()
        {
            // A GameObject converts to bool via Unity's null check, so an unassigned animated
            // title falls back to the static background image.
            if(animatedTitleScreen)
            {
                this.connector.animatedTitle.gameObject.SetActive(true);
                this.connector.titleImage.gameObject.SetActive(false);
                this.connector.animatedTitle.injectPrefab = animatedTitleScreen;
                return;
            }

            this.connector.animatedTitle.gameObject.SetActive(false);
            this.connector.titleImage.gameObject.SetActive(true);
            this.connector.titleImage.sprite = backgroundSprite;
        }

        private IEnumerator StartState()
        {
            this.connector.layoutInjector.injectPrefab = layoutPrefab;
            // Gives the injector a frame to instantiate the layout before its instance is read
            // below.
            yield return new WaitForEndOfFrame();
            this.connector.injectedLayout = connector.layoutInjector.injectedInstance.GetComponent<TitleStateInjectedLayout>();
            SetPrefabsToInjectors();
            // Two more frames let the nested button injectors spawn their instances, which the SOG
            // toggle, the "Logo" child lookup and connector.Init all read.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            connector.injectedLayout.seeOtherGamesButtonPrefab.gameObject.SetActive(Manager.Get<ModelManager>().sog.IsSOGEnabled());


            if (logoWithPlayButton)
            {
                // The combined prefab must contain a child named exactly "Logo" with an Image, or
                // Find returns null and this throws.
                connector.injectedLayout.logoWithPlayButtonPrefab.injectedInstance.transform.Find("Logo").GetComponent<Image>().sprite = this.logoSprite;
                // Set before Init so AssignReferences keeps this button instead of looking inside
                // the play button slot, which is inactive in this mode.
                connector.startGameButton = connector.injectedLayout.logoWithPlayButtonPrefab.injectedInstance.GetComponentInChildren<Button>();
            }

            connector.startGameAction = StartGame;
            connector.removeAdsAction = RemoveAds;
            connector.restoreAction = RestorePurchases;
            connector.rateusAction = RateUs;
            connector.facebookAction = Facebook;
            connector.sogAction = Sog;
            // Init resolves the remaining buttons from the injected instances and hooks their
            // clicks to the actions assigned just above.
            connector.Init();

            gamesStarted = false;
        }

        private void GoToIntro()
        {
            // The overlay has a black background. Its callback receives call, which pops the
            // WaitState. The Intro scene loads additively and becomes active, then the overlay is
            // popped before IntroState is set.
            Manager.Get<StateMachineManager>().PushState<WaitState>(new WaitState.WaitStartParameter(true, Color.black, call =>
            {
                GoToScene.ChangeScene("Intro", LoadSceneMode.Additive, setActive: true, callback: () =>
                {
                    call();
                    SetIntroState();
                });
            }));
        }

        private void StartGame()
        {
            // When a WorldManager is registered, a world picker is pushed without its menu.
            // Accepting pops the picker and continues to the game; otherwise play goes straight to
            // the game.
            if(Manager.Contains<WorldManager>())
            {
                Manager.Get<StateMachineManager>().PushState<ChangeWorldState>(new ChangeWorldState.ChangeWorldStateParameter
                {
                    showMenu = false,
                    onAcceptOverride = () =>
                    {
                        Manager.Get<StateMachineManager>().PopState();
                        GoToGame();
                    }
                });
                return;
            }

            GoToGame();
        }

        private void GoToGame()
        {
            if(gamesStarted)
            {
                return;
            }

            // The intro is shown once if it exists. gamesStarted is left false, so a later
            // GoToGame can still load gameplay.
            if(!IntroController.wasIntroShown && IntroController.introExist)
            {
                GoToIntro();
                return;
            }

            gamesStarted = true;

            // If Gameplay is already the active scene, loading is skipped and initialization
            // starts at once.
            if (SceneManager.GetActiveScene().name == "Gameplay")
            {
                SetInitializationState();
                return;
            }

            // Same overlay pattern as GoToIntro: load Gameplay additively, pop the overlay with
            // call, then set InitializationState.
            Manager.Get<StateMachineManager>().PushState<WaitState>(new WaitState.WaitStartParameter(true, Color.black, call =>
            {
                GoToScene.ChangeScene(
                    "Gameplay",
                    LoadSceneMode.Additive,
                    setActive: true,
                    callback: () =>
                    {
                        call();
                        SetInitializationState();
                    });
            }));

            // The Android bridge exists only on Android builds, and an ads-free game shows no interstitial.
            if (SymbolsHelper.isAndroid && MonoBehaviourSingleton<AdUnlockHandler>.@get.IsAdsFree == false)
                new AndroidJavaClass("com.crazy.craft.Ads").CallStatic("showInterstitial", "intervalloading");
        }

        private void Sog()
        {
            // Opens the see-other-games URL provided by the model.
            Application.OpenURL(Manager.Get<ModelManager>().sog.GetSOGURL());

            new LowPolyStatSender.ClickedSeeOtherGamesStat();
        }

        private void RateUs()
        {
            // Pushed, so the title state remains underneath while the rating screen shows.
            Manager.Get<StateMachineManager>().PushState<RateUsState>();
        } 

        private void RemoveAds()
        {
            MonoBehaviourSingleton<Common.Ads.Unlock.AdUnlockHandler>.@get.TryToUnlockAds();

            var statRemoveButton = new LowPolyStatSender.ClickedRemoveAdsStat();

            // Checked right after the unlock attempt, so only an unlock that completes at once is
            // counted here.
            if (MonoBehaviourSingleton<AdUnlockHandler>.@get.IsAdsFree)
            {
                var statRemove = new LowPolyStatSender.AdsRemovedStat();
            }
        }

        private void InitRestorePurchases()
        {
        }

        private void UpdateAdsFreeGameObject()
        {
            // The button shows only when the model enables it and the game is not already
            // ads-free; once ads-free, UpdateState stops updating the unlock and hides the banner.
            bool enableRemoveAdsButton = Manager.Get<ModelManager>().adsFree.IsAdsFreeButtonEnabled() && !Manager.Get<ModelManager>().modulesContext.isAdsFree;
            connector.injectedLayout.removeAdsButtonPrefab.gameObject.SetActive(enableRemoveAdsButton);
        }

        private void UpdateIsAdsFree()
        {
            MonoBehaviourSingleton<AdUnlockHandler>.@get.UpdateAdsUnlock();
        }

        private void RestorePurchases()
        {
        }

        private void Facebook()
        {
        }

        private void SetInitializationState()
        {
            Manager.Get<StateMachineManager>().SetState<InitializationState>();
        }

        private void SetIntroState()
        {
            Manager.Get<StateMachineManager>().SetState<IntroState>();
        }
    }
}
