/*
 * Drives the in-game HUD state. On start, the connector collects the button components under it
 * and wires their click actions. The player's current RuntimePlayerState then decides which
 * gameplay modules run and which buttons are shown. TryToUpdateFromPlayer is the refresh path; it
 * runs on start, on unfreeze and when developer mode is activated. Modules are instantiated the
 * first time they are needed and cached by type, and after that they are only switched on or off.
 * While another state is pushed over it, an input-blocking overlay is shown; unfreezing hides it
 * and refreshes the dev panels, notifications, crosspromo and FPS mode.
 */
using System;
using System.Collections.Generic;
using Common.Behaviours;
using Common.Gameplay.Logic;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Common.Managers.Worlds;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class GameplayState : LowPolyState<GameplayStateConnector>
    {
        public GameObject tutorialPrefab;
        /// <summary>
        /// TryShowTutorial spawns tutorialPrefab only when the loaded world's name equals this
        /// world's name.
        /// </summary>
        public WorldCreatorConfig tutorialWorld;
        /// <summary>
        /// CreateModule instantiates the first prefab in this list whose moduleType matches the
        /// requested type.
        /// </summary>
        public List<GameplayModule> possibleGamePlaymodules;

        /// <summary>
        /// Entries stay in the cache after a module is deactivated, so turning it on again reuses
        /// the same instance.
        /// </summary>
        private Dictionary<GameplayModules, GameplayModule> spawnedModules = new Dictionary<GameplayModules, GameplayModule>();

        /// <summary>
        /// StartState fills this list, and it is shown only when the player mode sets
        /// showMenuButtons. It is copied into a set, so repeated entries collapse into one.
        /// </summary>
        private List<GameplayButtons> menuButtons = new List<GameplayButtons>();
        private List<GameObject> notifications = new List<GameObject>();
        /// <summary>
        /// The delegate is kept so FinishState can unregister the same instance that StartState
        /// registered.
        /// </summary>
        private Action onDeveloperActivated;

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);

            menuButtons.Add(GameplayButtons.BagMenu);
            menuButtons.Add(GameplayButtons.Map);
            menuButtons.Add(GameplayButtons.Manage);
            menuButtons.Add(GameplayButtons.AnalogPlaceChanger);

            // Init has to come before TryToUpdateFromPlayer, because the button refresh reads the
            // dictionaries that Init builds.
            connector.Init(new MovementButtons(this), new GameplayMenuButtons(), new CameraButtons(this));
            TryToUpdateFromPlayer();

            // This is a direct cast, so any other parameter type throws an InvalidCastException.
            GameplayStateStartParameter parameter = (GameplayStateStartParameter) startParameter;
            if (parameter.showWait)
            {
                // The wait screen's callback runs the action it is given, reports that loading has
                // finished, and only then tries the tutorial. Without showWait, no tutorial is
                // attempted from here.
                Manager.Get<StateMachineManager>().PushState<WaitState>(new WaitState.WaitStartParameter(true, Color.black, 1f, action =>
                {
                    action.Invoke();
                    Manager.Get<Gameplay.GameCallbacksManager>().GameplayFinishedLoading();
                    TryShowTutorial();
                }));
                Manager.Get<Gameplay.GameCallbacksManager>().GameplayStarted();
            }

            WorldSupervisor.instance.GetPlayerScript().Reinitialize();
            connector.EnableEventEater(false);
            onDeveloperActivated = () =>
            {
                TryToUpdateFromPlayer();
                UpdateDev();
            };
            DeveloperModeBehaviour.get.AddOnActivatedCallback(onDeveloperActivated);
            UpdateDev();
            CheckNotifications();

            SetFPSMode(GameMode.Gameplay);
        }

        public override void FinishState()
        {
            DeveloperModeBehaviour.get.RemoveOnActivatedCallback(onDeveloperActivated);
            base.FinishState();
        }

        public void TryShowTutorial()
        {
            // The PlayerPrefs flag limits the tutorial to one showing. If neither branch can show
            // it, the flag stays 0 and the next call tries again.
            if (PlayerPrefs.GetInt("hasShownTutorial", 0) == 0)
            {
                if (tutorialPrefab != null && WorldSupervisor.instance.worldName.Equals(tutorialWorld.worldName))
                {
                    Instantiate(tutorialPrefab, Vector3.zero, Quaternion.identity);
                    PlayerPrefs.SetInt("hasShownTutorial", 1);
                    PlayerPrefs.Save();
                }
                else
                {
                    if (Manager.Get<StateMachineManager>().ContainsState(typeof(MultiPageTutorialState)))
                    {
                        Manager.Get<StateMachineManager>().PushState<MultiPageTutorialState>(null);
                        PlayerPrefs.SetInt("hasShownTutorial", 1);
                        PlayerPrefs.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Changes only whether things can be clicked, not whether they are visible. This covers
        /// the player bar, each connector button that has a GameplayButton component, and every
        /// cached module.
        /// </summary>
        public void EnableButtons(bool enabled)
        {
            if (connector.playerBar != null)
            {
                connector.playerBar.GetComponent<Button>().interactable = enabled;
            }
            foreach (var button in connector.buttonObjects)
            {
                if (button.Value != null)
                {
                    GameplayButton gameButton = button.Value.GetComponent<GameplayButton>();
                    if (gameButton != null)
                    {
                        gameButton.interactable = enabled;
                    }
                }
            }
            foreach (GameplayModule mod in spawnedModules.Values)
            {
                mod.EnableButtons(enabled);
            }
        }

        /// <summary>
        /// UnfreezeState writes this value back to Time.timeScale, so gameplay always resumes at
        /// normal speed.
        /// </summary>
        public override float GetTimescaleValue()
        {
            return 1f;
        }

        public override void FreezeState()
        {
            transform.SetAsLastSibling();
            // The overlay catches input while another state sits on top of this one.
            connector.EnableEventEater(true);
        }

        public override void UnfreezeState()
        {
            transform.SetAsFirstSibling();
            connector.EnableEventEater(false);
            Time.timeScale = GetTimescaleValue();
            UpdateDev();
            CheckNotifications();
            TryToUpdateFromPlayer();
            ShowCrosspromo();
            SetFPSMode(GameMode.Gameplay);
        }

        private void ShowCrosspromo()
        {
            Manager.Get<Common.Crosspromo.CrosspromoManager>().TryToShowIconAt(Manager.Get<CanvasManager>().canvas, this, new Vector2(1f, 0.6f));
        }

        private void UpdateDev()
        {
            connector.teleportPanel.SetActive(DeveloperModeBehaviour.get.isDeveloper);
            connector.fpsPanel.SetActive(DeveloperModeBehaviour.get.isDeveloper);
            connector.debugPanel.SetActive(DeveloperModeBehaviour.get.isDeveloper);
        }

        public void CheckNotifications()
        {
            UINotificationManager notificationManager = Manager.Get<UINotificationManager>();
            notifications.ForEach(obj => DestroyUtil.DestroyIfNotNull(obj));
            // The map notification is keyed by the Map button's instance ID, so the old one is
            // removed before a new one is requested.
            notificationManager.DestroyNotificationAt(connector.GetRectTransformButton(GameplayButtons.Map).gameObject.GetInstanceID());
            notifications.Add(notificationManager.TryToAddNotification("map", connector.GetRectTransformButton(GameplayButtons.Map), new Vector2(0.9f, 0.85f), true));
            // Entries that compare to null are pruned, such as a request that produced no
            // notification.
            notifications.RemoveAll(obj => obj == null);
        }

        public override void UpdateState()
        {
            base.UpdateState();
            // Runs every frame, so the fly timer display stays current.
            connector.OnStateUpdate();
        }

        public static GameplayState GetGameplayIfCurrent()
        {
            return Manager.Get<StateMachineManager>().currentState as GameplayState;
        }

        /// <summary>
        /// Activates each module named by the player mode, skipping NONE. It then shows the
        /// matching buttons, refreshes the player bar, and finally deactivates every cached module
        /// that was not named.
        /// </summary>
        public void UpdateBasedOnPlayerState(RuntimePlayerState playerState)
        {
            List<GameplayModules> modulesEnabled = new List<GameplayModules>();
            foreach (KeyValuePair<GameplayModules, ModuleStartData> mod in playerState.playerMode.modulesToActivate)
            {
                if (mod.Key == GameplayModules.NONE)
                {
                    continue;
                }
                EnableModule(mod.Key, true, mod.Value);
                modulesEnabled.Add(mod.Key);
            }
            // A module's OnSetActive may change the player's movement or camera: the buttons follow the player as it is now.
            playerState = WorldSupervisor.instance.GetPlayerScript().GetPlayerState();
            HashSet<GameplayButtons> buttonsToEnable = ButtonsFromPlayerState(playerState);
            connector.EnableOnlyTheseButtons(buttonsToEnable);
            if (connector.playerBar != null)
            {
                connector.playerBar.Refresh(RuntimePlayerState.GetBarInfo());
            }
            DisableRestOfModules(modulesEnabled);
        }

        private void DisableRestOfModules(List<GameplayModules> modulesEnabled)
        {
            // EnableModule with activate set to false never writes to spawnedModules, so
            // enumerating the dictionary here stays valid.
            foreach (KeyValuePair<GameplayModules, GameplayModule> module in spawnedModules)
            {
                if (!modulesEnabled.Contains(module.Key))
                {
                    EnableModule(module.Key, false, null);
                }
            }
        }

        private void DisableAllModules()
        {
            // Deactivates every cached module, whatever the player state.
            foreach (KeyValuePair<GameplayModules, GameplayModule> module in spawnedModules)
            {
                EnableModule(module.Key, false, null);
            }
        }

        private HashSet<GameplayButtons> ButtonsFromPlayerState(RuntimePlayerState playerState)
        {
            HashSet<GameplayButtons> buttonsToAdd = new HashSet<GameplayButtons>();
            AddButtonsForPlayerState(playerState, buttonsToAdd);
            return buttonsToAdd;
        }

        /// <summary>
        /// Menu buttons are added after buttonsToDeactivate is removed, so they cannot be
        /// suppressed by it. Example: in Walking mode, with no developer mode and a FirstPerson
        /// camera, the set starts as Fly, Jump, Catalog and Build. A deactivation list holding
        /// Build leaves Fly, Jump and Catalog, and showMenuButtons then adds BagMenu, Map, Manage
        /// and AnalogPlaceChanger.
        /// </summary>
        private void AddButtonsForPlayerState(RuntimePlayerState playerState, HashSet<GameplayButtons> toAdd)
        {
            ButtonsFromMovement(playerState.moveMode).ForEach(type => toAdd.Add(type));
            ButtonsFromCamera(playerState.cameraType).ForEach(type => toAdd.Add(type));
            ButtonsFromDeveloperMode().ForEach(type => toAdd.Add(type));
            toAdd.ExceptWith(playerState.playerMode.buttonsToDeactivate);
            if (playerState.playerMode.showMenuButtons)
            {
                ButtonsMenu().ForEach(type => toAdd.Add(type));
            }
        }

        private List<GameplayButtons> ButtonsMenu()
        {
            return menuButtons;
        }

        public GameObject GetButton(GameplayButtons buttonType)
        {
            return connector.GetButton(buttonType);
        }

        /// <summary>
        /// Camera switch buttons exist only in developer mode, and Isometric offers none.
        /// FirstPerson offers CameraThird and ThirdPerson offers CameraFirst, each plus
        /// IsometricCamera; any other camera type gets only IsometricCamera.
        /// </summary>
        private List<GameplayButtons> ButtonsFromCamera(CameraType cameraType)
        {
            List<GameplayButtons> buttons = new List<GameplayButtons>();
            if (!DeveloperModeBehaviour.get.isDeveloper)
            {
                return buttons;
            }
            if (cameraType == CameraType.Isometric)
            {
                return buttons;
            }
            if (cameraType == CameraType.FirstPerson)
            {
                buttons.Add(GameplayButtons.CameraThird);
            }
            if (cameraType == CameraType.ThirdPerson)
            {
                buttons.Add(GameplayButtons.CameraFirst);
            }
            buttons.Add(GameplayButtons.IsometricCamera);
            return buttons;
        }

        /// <summary>
        /// Flying and Swimming give the same three buttons. Riding gets Jump but loses Catalog and
        /// Build, which every other mode receives. Example: WalkNoFly without developer mode yields
        /// Jump, Catalog and Build.
        /// </summary>
        private List<GameplayButtons> ButtonsFromMovement(PlayerMovement.MovementMode movementMode)
        {
            List<GameplayButtons> buttons = new List<GameplayButtons>();
            if (movementMode == PlayerMovement.MovementMode.WalkNoFly)
            {
                buttons.Add(GameplayButtons.Jump);
            }
            if (movementMode == PlayerMovement.MovementMode.Walking)
            {
                buttons.Add(GameplayButtons.Fly);
                buttons.Add(GameplayButtons.Jump);
            }
            else if (movementMode == PlayerMovement.MovementMode.Flying)
            {
                buttons.Add(GameplayButtons.Fly);
                buttons.Add(GameplayButtons.FlyDown);
                buttons.Add(GameplayButtons.FlyUp);
            }
            else if (movementMode == PlayerMovement.MovementMode.Swimming)
            {
                buttons.Add(GameplayButtons.Fly);
                buttons.Add(GameplayButtons.FlyDown);
                buttons.Add(GameplayButtons.FlyUp);
            }
            if (movementMode == PlayerMovement.MovementMode.Riding)
            {
                buttons.Add(GameplayButtons.Jump);
            }
            if (movementMode != PlayerMovement.MovementMode.Riding)
            {
                buttons.Add(GameplayButtons.Catalog);
                buttons.Add(GameplayButtons.Build);
            }
            if (DeveloperModeBehaviour.get.isDeveloper)
            {
                buttons.Add(GameplayButtons.DebugFly);
                buttons.Add(GameplayButtons.TestWorld);
                buttons.Add(GameplayButtons.Walk);
            }
            return buttons;
        }

        private List<GameplayButtons> ButtonsFromDeveloperMode()
        {
            List<GameplayButtons> buttons = new List<GameplayButtons>();
            if (DeveloperModeBehaviour.get.isDeveloper)
            {
                buttons.Add(GameplayButtons.DebugRemoveAds);
            }
            return buttons;
        }

        public void TryToUpdateFromPlayer()
        {
            // With no world supervisor or player script, it returns without changing modules or
            // buttons.
            if (WorldSupervisor.instance == null)
            {
                return;
            }
            PlayerController playerBehaviour = WorldSupervisor.instance.GetPlayerScript();
            if (playerBehaviour == null)
            {
                return;
            }
            RuntimePlayerState playerState = playerBehaviour.GetPlayerState();
            UpdateBasedOnPlayerState(playerState);
        }

        public bool IsSpawnedAndActive(GameplayModules module)
        {
            return spawnedModules.ContainsKey(module) && spawnedModules[module].gameObject.IsActive();
        }

        /// <summary>
        /// A cached, inactive module is activated with data. A cached, active one is deactivated,
        /// or refreshed with data when activate is true. A cached, inactive module with activate
        /// false is left alone. A missing or null entry is created only when activate is true.
        /// </summary>
        public GameplayModule EnableModule(GameplayModules module, bool activate, ModuleStartData data)
        {
            if (spawnedModules.ContainsKey(module) && spawnedModules[module] != null)
            {
                if (!spawnedModules[module].gameObject.activeSelf && activate == true)
                {
                    spawnedModules[module].gameObject.SetActive(true);
                    spawnedModules[module].OnSetActive(data);
                }
                else if (spawnedModules[module].gameObject.activeSelf)
                {
                    if (!activate)
                    {
                        spawnedModules[module].gameObject.SetActive(false);
                        spawnedModules[module].OnDeactivate();
                    }
                    else
                    {
                        spawnedModules[module].RefreshModule(data);
                    }
                }
            }
            else
            {
                if (activate)
                {
                    // A new instance gets OnSetActive straight away, without SetActive(true).
                    spawnedModules[module] = CreateModule(module);
                    spawnedModules[module].OnSetActive(data);
                }
            }
            return spawnedModules[module];
        }

        private GameplayModule CreateModule(GameplayModules module)
        {
            GameplayModule prefabModule = possibleGamePlaymodules.Find(mod => mod.moduleType == module);
            GameplayModule instantiatedModule = Instantiate(prefabModule);
            GameplayModule retVal = instantiatedModule.GetComponent<GameplayModule>();
            // The module is parented under the connector first, then moved into LooseModulesGroup
            // when snapToModel is set.
            instantiatedModule.transform.SetParent(connector.transform);
            if (retVal.snapToModel)
            {
                Transform group = connector.transform.Find("LooseModulesGroup");
                instantiatedModule.transform.SetParent(group);
            }
            retVal.Init(this);
            // SetParent keeps world placement by default, so the anchored position and scale are
            // reset to fit the new parent.
            instantiatedModule.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            instantiatedModule.transform.localScale = Vector3.one;
            return retVal;
        }

        public GameplayModule GetModule(GameplayModules moduleToGet)
        {
            // Returns null for a type that was never spawned; the module returned may be inactive.
            if (spawnedModules.ContainsKey(moduleToGet))
            {
                return spawnedModules[moduleToGet];
            }
            return null;
        }
    }

    /// <summary>
    /// Holds the HUD's UI references. The three button dictionaries are rebuilt at Init from the
    /// child components, keyed by each component's buttonType.
    /// </summary>
    public class GameplayStateConnector : UIConnector
    {
        public Common.Gameplay.UniversalAnalogInput analogInput;
        public Common.GameUI.AnalogController analogController;
        public Common.GameUI.SimpleRepeatButton analogButton;
        public Slider flySlider;
        public Text flyText;
        public GameplayRepeatArea jumpButton;
        public Common.GameUI.SimpleRepeatButton rotateCameraButton;
        public Dictionary<GameplayButtons, GameObject> buttonObjects;
        public Dictionary<GameplayButtons, Button> buttons;
        public Dictionary<GameplayButtons, RectTransform> buttonsRectTransforms;
        private MovementButtons _moveButtonsActions;

        /// <summary>
        /// EnableEventEater switches this overlay object on and off.
        /// </summary>
        public GameObject blende;
        public GameObject teleportPanel;
        public GameObject fpsPanel;
        public GameObject debugPanel;
        public PlayerBar playerBar;
        private Button pickupButton;
        private float timeSinceLastHighlight;
        private float highlightTimeout = 0.3f;

        /// <summary>
        /// The dictionaries are built before any listener is attached, because AddClickListener
        /// looks buttons up in them.
        /// </summary>
        public void Init(MovementButtons moveButtonsActions, GameplayMenuButtons menuButtons, CameraButtons cameraButtonsActions)
        {
            _moveButtonsActions = moveButtonsActions;
            analogInput = new Common.Gameplay.UniversalAnalogInput(analogController, analogButton);
            ConstructButtonDictionary();
            AddMoveButtonActions(moveButtonsActions);
            AddCameraButtonActions(cameraButtonsActions);
            AddMenuButtonActions(menuButtons);
            AddDebugButtonsActions();
        }

        public void EnableEventEater(bool enable)
        {
            blende.SetActive(enable);
        }

        /// <summary>
        /// Button types with no registered object are skipped. The object must carry a
        /// GameplayButton, whose onClick receives the action.
        /// </summary>
        private void AddClickListener(GameplayButtons buttonType, Action action)
        {
            if (buttonObjects.ContainsKey(buttonType))
            {
                buttonObjects[buttonType].GetComponent<GameplayButton>().onClick.AddListener(() =>
                {
                    action.Invoke();
                });
            }
        }

        private void AddMoveButtonActions(MovementButtons moveButtonsActions)
        {
            AddClickListener(GameplayButtons.Walk, moveButtonsActions.OnWalk);
            AddClickListener(GameplayButtons.DebugFly, moveButtonsActions.OnDebugFly);
            AddClickListener(GameplayButtons.Fly, moveButtonsActions.OnFly);
            AddClickListener(GameplayButtons.AnalogPlaceChanger, () =>
            {
                // Passes the changer's rect, the analog controller's rect and the current touch
                // point.
                moveButtonsActions.OnAnalogTouch(buttonsRectTransforms[GameplayButtons.AnalogPlaceChanger], analogController.gameObject.GetComponent<RectTransform>(), GetTouchPoint());
            });
        }

        private Vector2 GetTouchPoint()
        {
            // Uses the first touch. Only in the editor does it fall back to the mouse; otherwise
            // it returns zero.
            if (Input.touches.Length > 0)
            {
                return Input.touches[0].position;
            }
            if (Application.isEditor)
            {
                return Input.mousePosition;
            }
            return Vector2.zero;
        }

        private void AddDebugButtonsActions()
        {
            DebugButtons debugButtons = new DebugButtons();
            AddClickListener(GameplayButtons.DebugRemoveAds, debugButtons.OnRemoveAdsDebug);
        }

        private void AddCameraButtonActions(CameraButtons cameraButtonsActions)
        {
            AddClickListener(GameplayButtons.CameraFirst, cameraButtonsActions.OnChangeCameraFirst);
            AddClickListener(GameplayButtons.CameraThird, cameraButtonsActions.OnChangeCameraThird);
            AddClickListener(GameplayButtons.IsometricCamera, cameraButtonsActions.OnChangeIsometric);
        }

        private void AddMenuButtonActions(GameplayMenuButtons menuButtons)
        {
            AddClickListener(GameplayButtons.BagMenu, menuButtons.OpenBagState);
            AddClickListener(GameplayButtons.PauseMenu, menuButtons.OpenPauseState);
            AddClickListener(GameplayButtons.Catalog, menuButtons.OpenCatalogState);
            AddClickListener(GameplayButtons.Map, menuButtons.OpenMapState);
            AddClickListener(GameplayButtons.Build, menuButtons.OpenBuildState);
            AddClickListener(GameplayButtons.Manage, menuButtons.OpenManageState);
            AddClickListener(GameplayButtons.TestWorld, menuButtons.GoToTestWorld);
        }

        private void ConstructButtonDictionary()
        {
            buttonObjects = new Dictionary<GameplayButtons, GameObject>();
            buttons = new Dictionary<GameplayButtons, Button>();
            buttonsRectTransforms = new Dictionary<GameplayButtons, RectTransform>();
            // GetComponentsInChildren without includeInactive skips inactive children, so buttons
            // that are hidden at Init are never registered.
            Array.ForEach(GetComponentsInChildren<GameplayButton>(), button =>
            {
                buttonObjects[button.buttonType] = button.gameObject;
                buttons[button.buttonType] = button.GetComponent<Button>();
                buttonsRectTransforms[button.buttonType] = button.gameObject.GetComponent<RectTransform>();
            });
            // Repeat areas are read second, so one that shares a buttonType with a GameplayButton
            // replaces it in all three dictionaries.
            Array.ForEach(GetComponentsInChildren<GameplayRepeatArea>(), button =>
            {
                buttonObjects[button.buttonType] = button.gameObject;
                buttons[button.buttonType] = button.GetComponent<Button>();
                buttonsRectTransforms[button.buttonType] = button.gameObject.GetComponent<RectTransform>();
            });
        }

        public RectTransform GetRectTransformButton(GameplayButtons buttonType)
        {
            if (buttonsRectTransforms.ContainsKey(buttonType))
            {
                return buttonsRectTransforms[buttonType];
            }
            return null;
        }

        public void EnableOnlyTheseButtons(HashSet<GameplayButtons> toEnable)
        {
            foreach (KeyValuePair<GameplayButtons, GameObject> button in buttonObjects)
            {
                // Each registered button is shown only if its type is in the set. Types in the set
                // that have no object are ignored.
                button.Value.SetActive(toEnable.Contains(button.Key));
            }
        }

        public void OnStateUpdate()
        {
            UpdateFlySlider();
        }

        public void UpdateFlySlider()
        {
            if (buttonObjects.ContainsKey(GameplayButtons.Fly))
            {
                // The slider and text are found on the Fly button the first time they are needed.
                if (flySlider == null)
                {
                    flySlider = buttonObjects[GameplayButtons.Fly].GetComponentInChildren<Slider>();
                }
                if (flyText == null)
                {
                    flyText = buttonObjects[GameplayButtons.Fly].GetComponentInChildren<Text>();
                }
                float timeLeft = Manager.Get<TimerManager>().GetTimeLeft(PlayerController.FLIGHT_TIMER);
                flySlider.maxValue = Manager.Get<ModelManager>().promoSettings.GetFlyingTime();
                flySlider.value = timeLeft;
                TimeSpan span = ((int)timeLeft).SecondsToTimeSpan();
                // The timer is truncated to whole seconds before formatting: 75.6 s becomes 75 and
                // shows as 1:15. At zero, the translated FLY label appears instead.
                flyText.text = timeLeft < Mathf.Epsilon ? Manager.Get<TranslationsManager>().GetText("promo.fly", "FLY") : string.Format("{0}:{1:00}", span.Minutes, span.Seconds);
            }
        }

        private void ClearAndAddListenerForButton(GameObject obj, Action action)
        {
            // RemoveAllListeners clears listeners added at runtime, so only this action runs;
            // listeners set in the inspector are not affected.
            obj.GetComponent<Button>().onClick.RemoveAllListeners();
            obj.GetComponent<Button>().onClick.AddListener(() =>
            {
                action.Invoke();
            });
        }

        private void SetButtonPosition(Vector3 pos, RectTransform rectTrans)
        {
            Vector2 vec = CameraCache.mainCamera.WorldToViewportPoint(pos);
            Vector3 screenPoint = CameraCache.mainCamera.WorldToScreenPoint(pos);
            // Keeps the button near the middle of the screen: a viewport point of (0.9, 0.1)
            // becomes (0.65, 0.25).
            vec = new Vector2(Mathf.Clamp(vec.x, 0.35f, 0.65f), Mathf.Clamp(vec.y, 0.25f, 0.7f));
            rectTrans.anchorMin = rectTrans.anchorMax = vec;
            rectTrans.anchoredPosition = Vector2.zero;
        }

        public GameObject GetButton(GameplayButtons buttonType)
        {
            if (buttonObjects.ContainsKey(buttonType))
            {
                return buttonObjects[buttonType];
            }
            return null;
        }
    }
}
