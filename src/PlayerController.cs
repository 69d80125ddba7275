// The player: its mode (the HUD modules and buttons it asks for), its movement mode with the
// controller that moves the body, the camera, the tool in hand, and the raycaster that offers the
// interactable the camera looks at. Walking, riding and standing still glide along the ground,
// flying and swimming move freely; flight ends when the flight timer runs out, and walking over
// deep water turns into swimming until the ground rises above the water again.
using CameraUtils;
using Common.Managers;
using Menu;
using PlayerMovement;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public const string FLIGHT_TIMER = "Timer_Flight_Promo";

    public GameObject playerObject;
    public PlayerGraphic playerGraphic;
    public Animator animator;
    public InputReader inputReader;
    public Transform cameraTransform;
    public Audio.SoundSource soundSource;
    public ToolCollection toolCollection = new ToolCollection();
    // The orbit turns by a drag scaled by its distance, so the first-person camera keeps a small one.
    public CameraConfiguration firstPersonCameraConfig = new CameraConfiguration { distance = 0.4f, distanceMin = 0.4f, distanceMax = 0.4f, offset = new Vector3(0, 1.6f, 0) };
    // How far past the player the raycaster looks for interactables.
    public float interactionDistance = 6f;
    // The upward speed of a jump and the pull that brings the body back down.
    public float jumpSpeed = 10f;
    public float jumpGravity = 20f;

    public PlayerMode currentPlayerMode = new PlayerMode();
    public MovementModeInformation currentMovementModeInformation;
    public CameraType currentCameraType = CameraType.ThirdPerson;
    public MovementController movementController;
    public PlayerCameraController cameraController;

    private CameraConfiguration _cameraConfig;
    private GameObject equippedTool;
    private Interactable visibleInteractable;
    private GameplayModules shownModule = GameplayModules.NONE;
    private bool movementEnabled = true;
    private bool initialized;

    public MovementMode currentMovementMode
    {
        get
        {
            return currentMovementModeInformation != null ? currentMovementModeInformation.movementMode : MovementMode.None;
        }
    }

    public CameraConfiguration cameraConfig
    {
        get
        {
            if (_cameraConfig == null)
            {
                _cameraConfig = CameraConfiguration.DefaultPlayerCameraConfig();
            }
            return _cameraConfig;
        }
        set
        {
            _cameraConfig = value != null ? value : CameraConfiguration.DefaultPlayerCameraConfig();
            if (cameraController != null && currentCameraType == CameraType.ThirdPerson)
            {
                cameraController.ApplyConfig(_cameraConfig);
            }
        }
    }

    private void Awake()
    {
        if (playerObject == null)
        {
            playerObject = gameObject;
        }
        if (cameraTransform == null && inputReader != null)
        {
            cameraTransform = inputReader.transform;
        }
        if (currentMovementModeInformation == null)
        {
            currentMovementModeInformation = MovementModeInformation.GetSimpleType(MovementMode.Walking, true);
        }
    }

    private void Start()
    {
        if (!initialized)
        {
            Reinitialize();
        }
    }

    // Sets the player up again for a new HUD: its controls, camera and movement mode.
    public void Reinitialize()
    {
        initialized = true;
        if (inputReader != null)
        {
            if (inputReader.lookControler == null)
            {
                inputReader.lookControler = inputReader.GetComponent<CameraInput>();
            }
            inputReader.TryToSetRotationButton();
        }
        if (cameraController == null)
        {
            cameraController = new PlayerCameraController(inputReader.lookControler, cameraTransform, playerObject.transform);
        }
        ChangeCameraType(currentCameraType, null);
        ChangeMovementType(currentMovementModeInformation);
        TryToUpdateGameplay();
    }

    public RuntimePlayerState GetPlayerState()
    {
        RuntimePlayerState state = new RuntimePlayerState();
        state.playerMode = currentPlayerMode;
        state.moveMode = currentMovementMode;
        state.cameraType = currentCameraType;
        return state;
    }

    public void TryToUpdateGameplay()
    {
        if (!Manager.Contains<StateMachineManager>())
        {
            return;
        }
        GameplayState gameplay = GameplayState.GetGameplayIfCurrent();
        if (gameplay != null)
        {
            gameplay.TryToUpdateFromPlayer();
        }
    }

    public void ChangePlayerMode(PlayerMode mode)
    {
        currentPlayerMode = mode != null ? mode : new PlayerMode();
    }

    public void ChangeMovementType(MovementModeInformation information)
    {
        if (information == null)
        {
            information = MovementModeInformation.GetSimpleType(MovementMode.Walking, true);
        }
        currentMovementModeInformation = information;
        if (movementController == null)
        {
            movementController = new FlyingRigidbodyFPSController();
        }
        // A new way of moving starts from rest.
        Rigidbody body = playerObject.GetComponent<Rigidbody>();
        if (body != null)
        {
            body.velocity = Vector3.zero;
        }
        YPositionKeeper keeper = playerObject.GetComponent<YPositionKeeper>();
        if (keeper != null)
        {
            keeper.keepAtGround = !IsFreeMovement();
        }
        if (information.movementMode == MovementMode.Flying)
        {
            movementController.Init(FlyingInitValues.GetBasicFlying(playerObject, animator, cameraTransform, false));
        }
        else if (information.movementMode == MovementMode.Swimming)
        {
            movementController.Init(FlyingInitValues.GetBasicSwiming(playerObject, animator, cameraTransform, true));
        }
        else
        {
            movementController.Init(FlyingInitValues.GetBasicFlying(playerObject, animator, playerObject.transform, false));
        }
        movementController.EnableMovement(movementEnabled);
    }

    public void ChangeCameraType(CameraType cameraType, CameraInitInfo info)
    {
        currentCameraType = cameraType;
        if (cameraController == null)
        {
            return;
        }
        cameraController.SetType(cameraType, info, cameraType == CameraType.FirstPerson ? firstPersonCameraConfig : cameraConfig);
    }

    public void EnableMovement(bool enable)
    {
        movementEnabled = enable;
        if (movementController != null)
        {
            movementController.EnableMovement(enable);
        }
    }

    // Shows or hides everything under the player's body (its graphic and what it holds).
    public void EnableAllChildren(bool enable)
    {
        foreach (Transform child in playerObject.transform)
        {
            child.gameObject.SetActive(enable);
        }
    }

    // Turns the player and the camera behind it to the given yaw.
    public void SetRot(float yRot)
    {
        playerObject.transform.eulerAngles = new Vector3(0, yRot, 0);
        if (cameraController != null)
        {
            cameraController.SetYRot(yRot);
        }
    }

    public void EquipTool(PlayerTool tool)
    {
        ClearTool();
        GameObject prefab = toolCollection.GetPrefabByType(tool);
        if (prefab == null || playerGraphic == null || playerGraphic.toolRightParent == null)
        {
            return;
        }
        equippedTool = Instantiate(prefab, playerGraphic.toolRightParent.transform, false);
    }

    public void ClearTool()
    {
        DestroyUtil.DestroyIfNotNull(equippedTool);
        equippedTool = null;
    }

    // Forgets the interactable in view, so the next look offers it afresh.
    public void ClearRaycaster()
    {
        if (!ReferenceEquals(visibleInteractable, null))
        {
            if (visibleInteractable != null)
            {
                visibleInteractable.OnVisible(false);
            }
            if (shownModule != GameplayModules.NONE)
            {
                currentPlayerMode.RemoveModule(shownModule);
            }
        }
        visibleInteractable = null;
        shownModule = GameplayModules.NONE;
    }

    private void Update()
    {
        if (!initialized)
        {
            return;
        }
        MovementInput input = ReadInput();
        movementController.AtUpdate(input);
        CheckFlightTimer();
        CheckWater();
    }

    private void LateUpdate()
    {
        if (!initialized)
        {
            return;
        }
        // The camera reads its drag after the HUD's rotate area has taken the frame's touch.
        cameraController.AtUpdate(ReadInput());
        cameraController.AtLateUpdate(ReadInput());
        UpdateRaycaster();
    }

    private void FixedUpdate()
    {
        if (!initialized)
        {
            return;
        }
        MovementInput input = ReadInput();
        movementController.AtFixedUpdate(input);
        Jump(input);
    }

    private bool IsFreeMovement()
    {
        return currentMovementMode == MovementMode.Flying || currentMovementMode == MovementMode.Swimming;
    }

    // A press of Jump on the ground lifts the body off the YPositionKeeper; it falls back until it
    // meets the ground, where the keeper holds it again.
    private void Jump(MovementInput input)
    {
        YPositionKeeper keeper = playerObject.GetComponent<YPositionKeeper>();
        Rigidbody body = playerObject.GetComponent<Rigidbody>();
        if (keeper == null || body == null || !movementEnabled || IsFreeMovement())
        {
            return;
        }
        if (keeper.keepAtGround && input.jumpButton)
        {
            keeper.keepAtGround = false;
            body.velocity = new Vector3(body.velocity.x, jumpSpeed, body.velocity.z);
        }
        else if (!keeper.keepAtGround)
        {
            body.AddForce(Vector3.down * jumpGravity, ForceMode.Acceleration);
            RaycastHit ground;
            keeper.keepAtGround = body.velocity.y < 0f && (!Physics.Raycast(playerObject.transform.position, Vector3.down, out ground, 300f, LayerConst.GetFurnitureMask()) || ground.distance < 0.1f);
        }
    }

    // The frame's input; none while the player stands still or there are no controls.
    private MovementInput ReadInput()
    {
        MovementInput input = null;
        if (inputReader != null && currentMovementMode != MovementMode.None)
        {
            input = inputReader.GetInput();
        }
        return input != null ? input : new MovementInput(0, 0, false, false, false);
    }

    private void CheckFlightTimer()
    {
        if (currentMovementMode != MovementMode.Flying || !currentMovementModeInformation.canCancel || !Manager.Contains<TimerManager>())
        {
            return;
        }
        if (Manager.Get<TimerManager>().GetTimeLeft(FLIGHT_TIMER) <= 0f)
        {
            ChangeMovementType(currentMovementModeInformation.movementModeToReturn);
            TryToUpdateGameplay();
        }
    }

    private void CheckWater()
    {
        if (currentMovementMode == MovementMode.Walking && currentMovementModeInformation.canCancel && IsOverWater())
        {
            ChangeMovementType(MovementModeInformation.GetSimpleType(MovementMode.Swimming, true, currentMovementModeInformation));
            TryToUpdateGameplay();
        }
        else if (currentMovementMode == MovementMode.Swimming && currentMovementModeInformation.canCancel && !IsOverWater())
        {
            ChangeMovementType(currentMovementModeInformation.movementModeToReturn);
            TryToUpdateGameplay();
        }
    }

    // Whether the water surface under the player lies above the ground there.
    private bool IsOverWater()
    {
        Vector3 above = playerObject.transform.position + Vector3.up * 100f;
        RaycastHit water;
        if (!Physics.Raycast(above, Vector3.down, out water, 400f, LayerConst.GetWaterLayerMask()))
        {
            return false;
        }
        RaycastHit ground;
        if (!Physics.Raycast(above, Vector3.down, out ground, 400f, LayerConst.GetFurnitureMask()))
        {
            return true;
        }
        return ground.point.y < water.point.y;
    }

    // Offers the interactable the camera looks at: calls OnVisible on it and the object's other
    // interactables (a structure's TutorialObject) and puts its module into the player mode; the
    // one looked at before gets OnVisible(false) and its module removed.
    private void UpdateRaycaster()
    {
        Interactable found = currentPlayerMode.showMenuButtons ? FindInteractable() : null;
        if (!ReferenceEquals(found, visibleInteractable))
        {
            ClearRaycaster();
            visibleInteractable = found;
            if (found != null)
            {
                found.SendMessage("OnVisible", true);
            }
        }
        if (visibleInteractable != null && visibleInteractable.moduleToShow != GameplayModules.NONE && !currentPlayerMode.ContainsModule(visibleInteractable.moduleToShow))
        {
            shownModule = visibleInteractable.moduleToShow;
            currentPlayerMode.AddModule(shownModule, visibleInteractable.GetStartData());
        }
    }

    private Interactable FindInteractable()
    {
        Camera camera = Camera.main;
        if (camera == null || !camera.gameObject.activeInHierarchy)
        {
            return null;
        }
        Ray ray = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        float maxDistance = Vector3.Distance(camera.transform.position, playerObject.transform.position) + interactionDistance;
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, maxDistance, LayerConst.GetInteractableLayerMask()))
        {
            return null;
        }
        Interactable interactable = hit.collider.GetComponentInParent<Interactable>();
        if (interactable == null || !interactable.ShouldShow())
        {
            return null;
        }
        return interactable;
    }
}
