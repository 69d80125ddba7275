/*
 * Drives the world-select menu: on start it finds the scene's LevelThingsContainer, wires the
 * arrow buttons and the swipe area, reads the current world from WorldManager, hides the gameplay
 * connector and, one frame later, adds a blur to the title camera. Arrow clicks and finished
 * swipes first move the container to a neighbouring world. ChangeSelectedWorld then copies the
 * container's index into WorldManager, refreshes the arrows and shows the translated name. A short
 * tap on an unlocked world runs onApply, and FinishState restores the camera, the gameplay panel
 * and the blur.
 */
using UnityEngine;
using System.Collections;
using Common.Managers;
using Common.Managers.States;
using System.Collections.Generic;
using System;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using Common.GameUI;
using Gameplay;
using DG.Tweening;
using Common;

public class ChangeWorldState : Menu.LowPolyState<ChangeWorldStateConnector>
{
    public GameObject animatedTitleScreen;
    public int selectedWorldIndex;
    private WorldManager worldManager;
    WaitForSeconds wait = new WaitForSeconds(5f);
    private System.Action onApply;

    Menu.GameplayStateConnector gameplayStateConnector;

    public class ChangeWorldStateParameter : StartParameter
    {
        public bool showMenu;
        public System.Action onAcceptOverride;
    }

    public override float GetTimescaleValue()
    {
        return 1f;
    }

    public ChangeWorldStateConnector Connector()
    {
        return connector;
    }

    /// <summary>
    /// FindCameraThings must run before InitButtons and CheckButtons, because both read
    /// levelThings.
    /// </summary>
    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        FindCameraThings();
        InitButtons();
        CheckButtons();
        SetAnimatedTitle();
        levelThings.Init(connector.gameObject);
        levelThings.levelCamera.gameObject.SetActive(true);

        gameplayStateConnector = FindObjectOfType<Menu.GameplayStateConnector>();

        // Enable panel categories
        CategoryPanelScript catPanel = connector.GetComponentInChildren<CategoryPanelScript>();
        catPanel.Init(typeof(ChangeWorldState));
        var parameter = startParameter as ChangeWorldStateParameter;

        worldManager = Manager.Get<WorldManager>();
        // ChangeSelectedWorld below overwrites this with the container's index, so the container's
        // position decides the starting world.
        selectedWorldIndex = worldManager.CurrentWorldIndex;
        // Default action: it rebuilds the world only when a played flag exists. An override
        // replaces it with one that first sets that flag.
        onApply = OnApply;
        connector.menu.SetActive(true);
        if (parameter != null)
        {
            if (parameter.onAcceptOverride != null)
            {
                onApply = () =>
                {
                    MarkCurrentWorldAsPlayed();
                    parameter.onAcceptOverride();
                };
            }
            // A parameter that leaves showMenu unset hides the menu, because a bool field defaults
            // to false.
            connector.menu.SetActive(parameter.showMenu);
        }
        connector.left.onClick.AddListener(() => ChangeSelectedWorld());
        connector.right.onClick.AddListener(() => ChangeSelectedWorld());
        // Syncs WorldManager, arrows and name label with the container once before any input
        // arrives.
        ChangeSelectedWorld();

        if (gameplayStateConnector)
        {
            gameplayStateConnector.gameObject.SetActive(false);
        }

        StartCoroutine(AddBlur());
    }
    IEnumerator Shaders()
    {
        while (true)
        {
            Transform[] transforms = connector.gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transforms.Length; i++)
            {
                Transform t = transforms[i];
                MeshRenderer mRenderer = t.gameObject.GetComponent<MeshRenderer>();
                if (mRenderer)
                {
                    mRenderer.material.shader = Shader.Find("Lowpoly/BRDFAssets");
                }
            }
            yield return wait;
            transforms = connector.gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transforms.Length; i++)
            {
                Transform t = transforms[i];
                MeshRenderer mRenderer = t.gameObject.GetComponent<MeshRenderer>();
                if (mRenderer)
                {
                    mRenderer.material.shader = Shader.Find("Legacy Shaders/Diffuse");
                }
            }
            yield return wait;
        }
    }

    IEnumerator AddBlur()
    {
        // Waits one frame. The blur is then added only if a main camera exists, and it goes on the
        // camera of the injected AnimatedTitleScreen.
        yield return null;
        if (Camera.main)
        {
            BlurOptimized blur = connector.animatedTitle.GetComponentInChildren<AnimatedTitleScreen>().mainCamera.gameObject.AddComponent<BlurOptimized>();
            Shader shader = Shader.Find("Hidden/FastBlur");
            blur.blurShader = shader;
        }
    }

    public override void FinishState()
    {
        base.FinishState();
        levelThings.levelCamera.gameObject.SetActive(false);
        levelThings.DestroyRepresentations();

        if (gameplayStateConnector)
        {
            gameplayStateConnector.gameObject.SetActive(true);
        }
        Destroy(Camera.main.gameObject.GetComponent<BlurOptimized>());
    }

    /// <summary>
    /// The index comes from levelThings, so callers move the container first (GoToNear) and call
    /// this after. For example, index 2 looks up "world.name.2", falls back to the world's
    /// worldName and is upper-cased.
    /// </summary>
    private void ChangeSelectedWorld()
    {
        var translationManager = Manager.Get<TranslationsManager>();
        selectedWorldIndex = levelThings.currentIndex;
        worldManager.SelectWorld(selectedWorldIndex);

        CheckButtons();
        levelThings.UpdateFade();
        
        connector.worldName.text = translationManager.GetText("world.name." + selectedWorldIndex, worldManager.currentWorld.world.worldName).ToUpper();
    }

    private void OnApply()
    {
        
        var translationManager = Manager.Get<TranslationsManager>();
        var wm = Manager.Get<WorldManager>();
        // The key is "<worldName>.played". In this file only MarkCurrentWorldAsPlayed writes it.
        if (PlayerPrefs.HasKey(wm.currentWorld.world.worldName + ".played"))
        {
            ChangeWorld();
        }
    }

    private void MarkCurrentWorldAsPlayed()
    {
        PlayerPrefs.SetInt(worldManager.currentWorld.world.worldName + ".played", 1);
    }

    private void ChangeWorld()
    {
        // The biome materials are set before world creation starts, then gameplay callbacks
        // restart and this state is popped off the state machine.
        WorldSupervisor.instance.SetBiomMaterialsConfig(worldManager.currentWorld.biomMaterialsConfig);
        WorldSupervisor.instance.InitializeWorldCreation(worldManager.currentWorld.sector);
        Manager.Get<GameCallbacksManager>().Restart();
        Manager.Get<StateMachineManager>().PopState();
    }

    LevelThingsContainer levelThings;
    private void FindCameraThings()
    {
        levelThings = FindObjectOfType<LevelThingsContainer>();
    }

    void InitButtons()
    {
        connector.right.AddClickListener(() =>
        {
            levelThings.GoToNear(1);
            ChangeSelectedWorld();
        });
        connector.left.AddClickListener(() =>
        {
            levelThings.GoToNear(-1);
            ChangeSelectedWorld();
        });
        
        connector.swipeButton.onFingerDown = (int fId) => { OnSwipeStart(); };
        connector.swipeButton.onFingerUp = (int fId) => { OnSwipeEnd(); };
        connector.swipeButton.onFingerStay = (int fId) => { OnSwipeUpdate(); };
        
    }

    void DisableChangeLevelButtons()
    {
        var left = connector.left;
        var right = connector.right;
        right.interactable = left.interactable = false;
    }

    bool CanGoToPrevious()
    {
        // Valid indices run from 0 to worldCount - 1. These two checks keep the arrows and swipes
        // inside that range.
        return levelThings.currentIndex > 0;
    }

    bool CanGoToNext()
    {
        return levelThings.currentIndex < Manager.Get<WorldManager>().worldCount - 1;
    }

    void CheckButtons()
    {
        connector.left.interactable = CanGoToPrevious();
        connector.right.interactable = CanGoToNext();
    }

    /// <summary>
    /// A press shorter than this many real-time seconds counts as a tap that applies the world.
    /// </summary>
    public const float TIME_FOR_CLICK = 0.3f;
    Vector2 lastTouch;
    Vector2 firstTouch;
    float touchBegin;
    bool moved;
    /// <summary>
    /// Past this moved angle, a drag no longer turns the camera.
    /// </summary>
    public float maxMoveAngle = 8;
    public float moveStrenght = 0.3f;
    public void OnSwipeStart()
    {
        // Cancels any running snap-back animation so it does not fight the new drag.
        firstTouch = lastTouch = InputInfo.ConstructInputInfo().inScreenPos;
        DestroyUtil.DestroyIfNotNull(comeBackAnimation);
        touchBegin = Time.realtimeSinceStartup;
    }

    void OnSwipeUpdate()
    {
        // Drags are ignored while the container is animating between worlds.
        if (levelThings.IsDuringAnimation())
        {
            return;
        }
        var inputInfo = InputInfo.ConstructInputInfo();
        Vector2 touch = inputInfo.inScreenPos;
        var delta = touch - lastTouch;
        lastTouch = touch;
        
        // Drag strength fades as the camera turns further. With maxMoveAngle 8 and a moved angle
        // of 4, p is 0.5 and strength is 0.15, so a 10-unit horizontal move turns the camera by
        // -1.5. At 8 or more, strength is 0.
        float p = Mathf.InverseLerp(0, maxMoveAngle, Mathf.Abs(levelThings.GetMovedAngle()));
        float activeStrength = Mathf.Lerp(moveStrenght, 0, p);

        
        levelThings.ChangeCameraAngle(-delta.x * activeStrength);
        moved = true;
        
        lastTouch = touch;
    }

    GameObject comeBackAnimation;
    void ReturnToValidPosition()
    {

        // Over 0.5 s the angle is interpolated from the real angle to the nearest valid one. On
        // completion, the container is set exactly to the valid angle.
        float from = levelThings.GetCurrentRealAngle();
        float to = levelThings.GetCurrentValidAngle();
        comeBackAnimation = FloatAnimator.CreateNewAnimation((value) =>
        {
            levelThings.SetCameraAngle(Mathf.Lerp(from, to, value));
        }, 0, 1, 0.5f,
        () =>
        {
            levelThings.ChangeCameraAngleValid();
        });
    }

    void ReturnToPositionOrGo()
    {
        var inputInfo = InputInfo.ConstructInputInfo();
        Vector2 currentTouch = inputInfo.inScreenPos;
        var totalMovement = currentTouch - firstTouch;
        // Only a net horizontal move larger than 0.2 counts as a page swipe.
        if (Mathf.Abs(totalMovement.x) > 0.2f)
        {
            // Dragging right (positive x) gives -1, meaning the previous world. At the first or
            // last world the move is refused and the camera snaps back instead.
            var goTo = - (int)Mathf.Sign(totalMovement.x);
            bool movementToPrevious = goTo < 0 && CanGoToPrevious();
            bool movementToNext = goTo > 0 && CanGoToNext();
            if (movementToPrevious || movementToNext)
            {
                levelThings.GoToNear(goTo);
                ChangeSelectedWorld();
                return;
            }
        }
        ReturnToValidPosition();
    }

    public void OnSwipeEnd()
    {
        int indexBefore = levelThings.currentIndex;
        if (moved)
        {
            moved = false;
            ReturnToPositionOrGo();
        }
        // Real time is used, so the tap test ignores the game's timescale. A quick swipe that paged
        // to another world is no tap.
        if (touchBegin + TIME_FOR_CLICK > Time.realtimeSinceStartup && levelThings.currentIndex == indexBefore)
        {
            if (worldManager.currentWorld.isUnlocked)
            {
                onApply();
            }
        }
        levelThings.UpdateFade();
    }

    private void SetAnimatedTitle()
    {
        // With a prefab set, the title holder is shown and given that prefab. Otherwise it is
        // hidden.
        if (animatedTitleScreen)
        {
            connector.animatedTitle.gameObject.SetActive(true);
            connector.animatedTitle.injectPrefab = animatedTitleScreen;
        }
        else
        {
            connector.animatedTitle.gameObject.SetActive(false);
        }
    }
}
