/*
 * Runs the in-world placement preview for a structure, from picking a spot to writing it into the
 * terrain chunks. ActivateMode saves the player's camera and mode and switches to structure mode.
 * OnSetActive then spawns a grid-moving cube that holds the structure's objects, a tinted bounding
 * visual with a trigger collider, and an isometric camera. Every frame, Update rotates the cube
 * while a button is held and re-checks terrain height, overlap with existing structures and chunk
 * ownership. Apply either confirms through a popup or calls OnApply, which removes overlapped
 * structures, stores the new instance data in the chunk, rebuilds the nearby chunks and restores
 * the player through DisableMode. Static fields carry the start data and any picked-up structure
 * between the static entry points and the module instance.
 */
using Audio;
using Common;
using Common.GameUI;
using Common.Managers;
using Gameplay;
using Menu.States;
using Structures;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using CameraUtils;

namespace Menu
{
    public class StructurePlacerModule : GameplayModule
    {
        /// <summary>
        /// Passed to GridMovement as its distance limit, and also sets the placement grid's scale
        /// to allowedDistance / 5.
        /// </summary>
        public float allowedDistance = 5f;
        /// <summary>
        /// Terrain check threshold: when yKeepper.lowestValue is at least this value, the spot
        /// counts as a terrain problem.
        /// </summary>
        public float allowedYDiff = 6f;
        public float moveIncrement = 0.33f;
        public float timeInc = 0.05f;
        public Color allowedColor = Color.white;
        public Color disabledColor = Color.red;
        public Color collidingColor = Color.yellow;
        /// <summary>
        /// Step angle and minimum delay between steps, used only when
        /// ToggleEditorSaving.buildingOnGrid is set; otherwise rotation is 1 degree per frame.
        /// </summary>
        public float rotAngle = 15f;
        public float rotTime = 0.15f;

        /// <summary>
        /// Guards ActivateMode and DisableMode so repeated calls while already in, or already out
        /// of, structure mode do nothing.
        /// </summary>
        public static bool isActive;

        /// <summary>
        /// Set by ActivateMode and possibly null; read by Cancel, OnMoveCancel, OnSetActive and
        /// OnApply.
        /// </summary>
        private static FurniturePlacingModuleStartData startData;
        /// <summary>
        /// Set through PickedUpStructure; OnMoveCancel uses it to put the structure back, and
        /// CreateStructureData copies its buildNumber.
        /// </summary>
        private static StructureInstanceData pickedUpInstanceData;
        private static ChunkIndex pickedUpIndex;

        public GameObject cubeVisualizationPrefab;
        public GameObject placementCube;
        public GameObject placementGrid;
        private GameObject cubeInstance;
        private GameObject cubeVisual;
        private GameObject placementGridInstance;

        /// <summary>
        /// Raycasts from five points under the cube; its lowestValue drives the terrain check.
        /// </summary>
        private YPositionKeeper yKeepper;
        private TriggerIndicator addedCollider;
        private ColliderKeeper colliderKeeper;

        public SimpleRepeatButton rotateClockwise;
        public SimpleRepeatButton rotateCounterClockwise;
        public Button cancel;
        public Button apply;
        public Button onMoveCancel;

        /// <summary>
        /// Written only by EnablePlacing and read by Apply; placingAllowed reflects only the
        /// terrain check.
        /// </summary>
        private bool placingAllowed = true;
        private bool inCollision = true;
        private bool chunkOwned = true;

        private BaseStructure baseStructure;

        /// <summary>
        /// Objects returned by SpawnToParent; index i matches baseStructure.GetStructureName(i)
        /// when the instance data is built.
        /// </summary>
        private List<GameObject> createdGameObjects;

        /// <summary>
        /// When set, EnablePlacing and RemoveFromCube return at once, so the flags keep their last
        /// values and nothing overlapped gets removed.
        /// </summary>
        public bool noCollision = false;

        /// <summary>
        /// Captured in ActivateMode and restored in DisableMode.
        /// </summary>
        private static CameraType cameraModeToReturn;
        private static PlayerMode playerModeToReturn;
        /// <summary>
        /// Built by SetPlayerValidPosition during OnApply and invoked right after DisableMode;
        /// OnSetActive clears it.
        /// </summary>
        private Action onFinish;

        /// <summary>
        /// Renderer bounds captured once in OnSetActive with equal X and Z extents;
        /// UpdateAndReturnBounds re-centres the stored copy from the cube's current position plus
        /// boundsCenter.
        /// </summary>
        Bounds cubeBounds;
        Vector3 boundsCenter;
        /// <summary>
        /// Button listeners are added here once; later activations reuse them.
        /// </summary>
        public override void Init(GameplayState gameplay)
        {
            base.Init(gameplay);
            onMoveCancel.onClick.AddListener(()=> OnMoveCancel());
            cancel.onClick.AddListener(() => Cancel());
            apply.onClick.AddListener(() => Apply());
        }

        /// <summary>
        /// Snaps X and Z to whole numbers, e.g. (3.6, 1.2, -2.4) becomes (4, 1.2, -2), then raises
        /// the cube by half its height so its base sits at the given Y.
        /// </summary>
        private void CreateCube(Vector3 position, Vector3 size)
        {
            position = new Vector3(Mathf.RoundToInt(position.x), position.y, Mathf.RoundToInt(position.z));

            cubeInstance = Instantiate(placementCube);
            cubeInstance.transform.position = position + new Vector3(0, size.y * 0.5f, 0);
            
            GridMovement grid = cubeInstance.AddComponent<GridMovement>();
            grid.origin = cubeInstance.transform.position;
            grid.distanceLimit = allowedDistance;
            grid.item = cubeInstance;
            grid.inputReader = WorldSupervisor.instance.GetPlayerScript().inputReader;
            grid.moveIncrement = moveIncrement;
            grid.gridTimeInc = timeInc;

            // YPositionKeeper samples the centre and the four bottom corners of a unit cube.
            yKeepper = cubeInstance.AddComponent<YPositionKeeper>();
            yKeepper.height = 0.02f;
            yKeepper.raycastPoints.Clear();
            yKeepper.raycastPoints.Add(new Vector3(0, -0.5f, 0));
            yKeepper.raycastPoints.Add(new Vector3(0.5f, -0.5f, 0.5f));
            yKeepper.raycastPoints.Add(new Vector3(-0.5f, -0.5f, 0.5f));
            yKeepper.raycastPoints.Add(new Vector3(0.5f, -0.5f, -0.5f));
            yKeepper.raycastPoints.Add(new Vector3(-0.5f, -0.5f, -0.5f));
            
            // The grid scale and the shader distance cancel out: allowedDistance 10 gives scale 2
            // and _Distance 5, so _Distance is 5 for any non-zero distance.
            float scalePlacementEffect = allowedDistance / 5f;
            placementGridInstance = Instantiate(placementGrid);
            placementGridInstance.transform.position = position + new Vector3(0, 3, 0);
            placementGridInstance.transform.localScale = Vector3.one * scalePlacementEffect;
            placementGridInstance.GetComponent<Renderer>().material.SetFloat("_Distance", allowedDistance / scalePlacementEffect);

            // Attaches the grid to the cube as a kept object, with allowX and allowZ both turned
            // off.
            PositionKeeper yPosKeeper = cubeInstance.AddComponent<PositionKeeper>();
            yPosKeeper.keptObject = placementGridInstance;
            yPosKeeper.allowX = yPosKeeper.allowZ = false;
        }

        /// <summary>
        /// Builds the preview for the structure in the start data; with no structure, it leaves the
        /// mode before creating anything.
        /// </summary>
        public override void OnSetActive(ModuleStartData data)
        {
            StructureModeData structureData = data as StructureModeData;
            onFinish = null;
            baseStructure = structureData.baseStructure;
            if (baseStructure == null)
            {
                DisableMode();
                return;
            }
            // The move-cancel button is shown only when the structure was picked up from the
            // world.
            onMoveCancel.gameObject.SetActive(startData != null && startData.pickedUp);
            CreateCube(WorldSupervisor.instance.GetPlayerPosition(), MaximizeVector(baseStructure.size));

            // Spawned objects sit 0.5 above the cube's pivot; their Interactable components are
            // disabled so the preview cannot be used as a real object.
            createdGameObjects = baseStructure.SpawnToParent(cubeInstance.transform, new Vector3(0, 0.5f, 0));
            foreach (GameObject structure in createdGameObjects)
            {
                Interactable[] interactables = structure.GetComponentsInChildren<Interactable>();
                if (interactables != null)
                {
                    foreach (Interactable interactable in interactables)
                    {
                        interactable.enabled = false;
                    }
                }
            }

            // Bounds span every renderer under the cube, with X and Z made equal so the footprint
            // stays square.
            cubeBounds = Common.Utils.RenderersBounds.MaximumBounds(cubeInstance);
            cubeBounds.extents = MaximizeVector(cubeBounds.extents);
            boundsCenter = cubeBounds.center;
            PlayerController player = WorldSupervisor.instance.GetPlayerScript();

            // The player stops moving and is hidden; the iso camera follows the cube at size.y * 2
            // + 10, e.g. 16 for a bounds height of 3.
            player.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.None, false, player.currentMovementModeInformation));
            EnablePlayer(false);
            player.ChangeCameraType(CameraType.Isometric, new IsoCamera.IsoCameraInfo(cubeInstance, cubeBounds.size.y * 2 + 10));
            
            // Must run after the bounds are known, because the visual is sized from them.
            CreateCubeVisual(cubeBounds.size, cubeBounds.center);
            UpdateGameplayButtons();
        }

        /// <summary>
        /// Replaces X and Z with the larger of the two, e.g. (2, 1, 4) becomes (4, 1, 4).
        /// </summary>
        private Vector3 MaximizeVector(Vector3 toMaximize)
        {
            float x = Mathf.Max(toMaximize.x, toMaximize.z);
            return new Vector3(x, toMaximize.y, x);
        }

        /// <summary>
        /// Scaled to 1.01 so it slightly encloses the structure; its trigger box shrinks to 85% of
        /// that size.
        /// </summary>
        private void CreateCubeVisual(Vector3 size, Vector3 center)
        {
            cubeVisual = Instantiate(cubeVisualizationPrefab);
            cubeVisual.transform.localScale = size * 1.01f;
            cubeVisual.transform.parent = cubeInstance.transform;
            cubeVisual.transform.localPosition = center.DiffEveryAxis(cubeInstance.transform.localScale);
            BoxCollider colliderToCheck = cubeVisual.GetOrAddComponent<BoxCollider>();
            colliderToCheck.isTrigger = true;
            colliderToCheck.size *= 0.85f;
            addedCollider = cubeVisual.AddComponent<TriggerIndicator>();
            colliderKeeper = cubeVisual.AddComponent<ColliderKeeper>();
            // Unity reports trigger contacts only when one collider has a Rigidbody; making it
            // kinematic with no gravity keeps the visual from moving under physics.
            Rigidbody rig = cubeVisual.AddComponent<Rigidbody>();
            rig.isKinematic = true;
            rig.useGravity = false;
        }

        /// <summary>
        /// Rotation runs before the check, so the check sees this frame's orientation.
        /// </summary>
        private void Update()
        {
            RotateClockwise();
            RotateCounterClockwise();
            CheckIfCanPlace();
        }

        /// <summary>
        /// Bounds is a struct, so callers get a copy with the updated centre.
        /// </summary>
        private Bounds UpdateAndReturnBounds() {
            cubeBounds.center = cubeInstance.transform.position + boundsCenter;
            return cubeBounds;
        }

        /// <summary>
        /// Queries the chunk at the cube's position for structures overlapping the current bounds,
        /// passing "Player".
        /// </summary>
        public void CheckIfCanPlace()
        {
            AffectedRegion placement = GetRegionFromCube();
            Chunk chunk = GetChunk(cubeInstance.transform.position);
            bool colision = chunk.structureGenerator.DoesRegionContainsStructures(UpdateAndReturnBounds(), "Player");
            // Leaves the flags and tint unchanged while addedCollider is null, such as before
            // CreateCubeVisual has run.
            if (addedCollider == null)
            {
                return;
            }

            chunkOwned = CanPlace(chunk, cubeInstance.transform.position);
            if (addedCollider == null)
            {
                return;
            }

            EnablePlacing(yKeepper.lowestValue >= allowedYDiff, colision, chunkOwned);
        }

        /// <summary>
        /// Placement is allowed when there is no SoftCurrencyManager or chunks are not sold;
        /// otherwise the chunk decides for the position.
        /// </summary>
        private bool CanPlace(Chunk chunk, Vector3 position) {
            return !Manager.Contains<SoftCurrencyManager>() || !Manager.Get<SoftCurrencyManager>().chunksSold || chunk.CanIPlaceOnThisChunk(position, "Player");
        }

        /// <summary>
        /// cubeVisual is a child of cubeInstance, so its own destroy call only acts when it still
        /// exists.
        /// </summary>
        public override void OnDeactivate()
        {
            DestroyUtil.DestroyIfNotNull(cubeInstance);
            DestroyUtil.DestroyIfNotNull(cubeVisual);
            DestroyUtil.DestroyIfNotNull(placementGridInstance);
            EnablePlayer(true);
        }

        private void EnablePlayer(bool enable)
        {
            PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();
            playerController.EnableAllChildren(enable);
            playerController.EnableMovement(enable);
        }

        static Quaternion savedCameraRot;
        /// <summary>
        /// The camera rotation, camera type and player mode saved here are what DisableMode
        /// restores; the old mode's modules are removed before switching.
        /// </summary>
        public static void ActivateMode(BaseStructure baseStructure, FurniturePlacingModuleStartData _startData = null)
        {
            if (isActive)
            {
                return;
            }

            isActive = true;
            startData = _startData;
            PlayerController player = WorldSupervisor.instance.GetPlayerScript();
            savedCameraRot = CameraCache.mainCamera.transform.localRotation;
            cameraModeToReturn = player.currentCameraType;
            playerModeToReturn = player.currentPlayerMode;

            player.currentPlayerMode.RemoveAllModules();
            player.ChangePlayerMode(PlayerMode.GetStructureMode(baseStructure));
            player.TryToUpdateGameplay();
        }

        /// <summary>
        /// Restores the player mode, then the camera with its saved rotation, then the movement
        /// type stored as movementModeToReturn, and finally clears the modules.
        /// </summary>
        public static void DisableMode()
        {
            if (!isActive)
            {
                return;
            }

            isActive = false;
            PlayerController player = WorldSupervisor.instance.GetPlayerScript();
            player.ChangePlayerMode(playerModeToReturn);
            player.ChangeCameraType(cameraModeToReturn, new CameraInitInfo() { savedRot = savedCameraRot });
            player.ChangeMovementType(player.currentMovementModeInformation.movementModeToReturn);
            player.currentPlayerMode.RemoveAllModules();
            player.TryToUpdateGameplay();
        }

        /// <summary>
        /// Time of the last step per direction; e.g. with rotTime 0.15 and rotAngle 15, a held
        /// button gives at most about 6 to 7 steps, roughly 100 degrees, per second.
        /// </summary>
        float rotateClockwiseTime;
        float rotateCounterClockwiseTime;
        /// <summary>
        /// Free rotation turns 1 degree per frame, so its speed depends on the frame rate.
        /// </summary>
        private void RotateClockwise()
        {
            if (cubeInstance != null && rotateClockwise.pressed)
            {
                if (!ToggleEditorSaving.buildingOnGrid)
                {
                    cubeInstance.transform.Rotate(0, 1f, 0);
                }
                else
                {
                    if (Time.time > rotateClockwiseTime + rotTime)
                    {
                        cubeInstance.transform.Rotate(0, rotAngle, 0);
                        rotateClockwiseTime = Time.time;
                    }
                }
            }
        }

        private void RotateCounterClockwise()
        {
            if (cubeInstance != null && rotateCounterClockwise.pressed)
            {
                if (!ToggleEditorSaving.buildingOnGrid)
                {
                    cubeInstance.transform.Rotate(0, -1f, 0);
                }
                else
                {
                    if (Time.time > rotateCounterClockwiseTime + rotTime)
                    {
                        cubeInstance.transform.Rotate(0, -rotAngle, 0);
                        rotateCounterClockwiseTime = Time.time;
                    }
                }
            }
        }

        /// <summary>
        /// For a new placeable that was not picked up, passes its softCurrencyCost to
        /// OnCurrencyChange before leaving the mode.
        /// </summary>
        private void Cancel()
        {
            if (startData != null && !startData.pickedUp && startData.placeable != null)
            {
                Manager.Get<SoftCurrencyManager>().OnCurrencyChange(startData.placeable.softCurrencyCost);
            }

            DisableMode();
        }

        /// <summary>
        /// Rebuilds the picked-up structure at its original chunk index from the saved instance
        /// data; the button is visible only when startData.pickedUp is set.
        /// </summary>
        private void OnMoveCancel()
        {
            baseStructure.OnPlaced(startData.constructionSite);
            pickedUpInstanceData.spawnedPlaceable = startData.placeable;
            pickedUpInstanceData.ingamePlaceableName = startData.placeable != null ? startData.placeable.placeableName : string.Empty;
            pickedUpInstanceData.isCenter = startData.isSpawningObject;
            pickedUpInstanceData.animateOnShow = true;
            baseStructure.Place(pickedUpIndex, pickedUpInstanceData);
            DisableMode();
        }

        /// <summary>
        /// Tint priority is disabled (terrain problem or unowned land), then colliding, then
        /// allowed; only the terrain result blocks Apply, and the apply button fades to half alpha.
        /// </summary>
        private void EnablePlacing(bool terrainProblem, bool collision, bool owned = true)
        {
            if (noCollision)
            {
                return;
            }
            
            if (cubeVisual != null)
            {
                if (terrainProblem || !owned)
                {
                    cubeVisual.GetComponent<MeshRenderer>().material.SetColor("_TintColor", disabledColor);
                }
                else
                {
                    if (collision)
                    {
                        cubeVisual.GetComponent<MeshRenderer>().material.SetColor("_TintColor", collidingColor);
                    }
                    else
                    {
                        cubeVisual.GetComponent<MeshRenderer>().material.SetColor("_TintColor", allowedColor);
                    }
                }
            }

            placingAllowed = !terrainProblem;
            inCollision = collision;
            chunkOwned = owned;
            if (placingAllowed)
            {
                AlphaOverride.ChangeAlphaOfThisAndChildren(apply.gameObject, 1f);
            }
            else
            {
                AlphaOverride.ChangeAlphaOfThisAndChildren(apply.gameObject, 0.5f);
            }
        }

        /// <summary>
        /// Uses the chunk under the cube, but the grid position, Y rotation, biome and lossy scale
        /// of the individual spawned object.
        /// </summary>
        private StructureInstanceData CreateStructureData(int index)
        {
            ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(cubeInstance.transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
            Vector2 gridPos = chunkIndex.RealPositionToGrid(createdGameObjects[index].transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk, WorldSupervisor.instance.GetWorldConfig().dataSize);
            StructureInstanceData data = new StructureInstanceData(baseStructure.GetStructureName(index), gridPos, Vector3.zero, createdGameObjects[index].transform.eulerAngles.y, BiomChecker.WorldPositionToBiom(createdGameObjects[index].transform.position), createdGameObjects[index].transform.lossyScale, true, "Player");
            data.animateOnShow = true;
            if (pickedUpInstanceData != null)
            {
                data.buildNumber = pickedUpInstanceData.buildNumber;
            }
            return data;
        }

        /// <summary>
        /// A terrain problem fails silently; overlap asks for confirmation before unowned land is
        /// checked, and the confirmed path runs OnApply without checking chunkOwned again.
        /// </summary>
        private void Apply()
        {
            if (!placingAllowed)
            {
                return;
            }

            if (inCollision)
            {
                ShowCollisionPopup();
            }
            else if (!chunkOwned)
            {
                ShowChunkNotOwnedPopup();
            }
            else
            {
                OnApply();
            }
        }

        /// <summary>
        /// Confirming starts PopAndApply on CorutineProvider; the other action just closes the
        /// popup.
        /// </summary>
        private void ShowCollisionPopup()
        {
            StateMachineManager state = Manager.Get<StateMachineManager>();
            string infoText = Manager.Get<TranslationsManager>().GetText("error.structureremove", "Placing this structure will remove exsisting");
            state.PushState<GenericPopupState>(GenericPopupState.GenericPopupStart.OnlyTextAndActions(infoText, () => CorutineProvider.instance.StartCoroutine(PopAndApply()), () => Manager.Get<StateMachineManager>().PopState()));
        }

        /// <summary>
        /// Both popup actions only close the popup.
        /// </summary>
        private void ShowChunkNotOwnedPopup()
        {
            StateMachineManager state = Manager.Get<StateMachineManager>();
            string infoText = Manager.Get<TranslationsManager>().GetText("error.landnotowned", "You don't own this land");
            state.PushState<GenericPopupState>(GenericPopupState.GenericPopupStart.OnlyTextAndActions(infoText, () => Manager.Get<StateMachineManager>().PopState(), () => Manager.Get<StateMachineManager>().PopState()));
        }

        /// <summary>
        /// Waits until the end of the frame after popping, so the popup state is gone before
        /// placing.
        /// </summary>
        IEnumerator PopAndApply()
        {
            Manager.Get<StateMachineManager>().PopState();
            yield return new WaitForEndOfFrame();
            OnApply();
        }

        /// <summary>
        /// The region is taken before overlapped structures are removed, and one data entry is
        /// built per spawned object.
        /// </summary>
        private void OnApply()
        {
            AffectedRegion region = GetRegionFromCube();
            List<StructureInstanceData> data = new List<StructureInstanceData>();
            RemoveFromCube();
            for (int i = 0; i < createdGameObjects.Count; i++)
            {
                data.Add(CreateStructureData(i));
            }

            if (startData != null && startData.placeable)
            {
                ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(cubeInstance.transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
                baseStructure.OnPlaced(startData.constructionSite);

                // A construction site replaces the whole list with one entry, named after the site
                // structure, at the cube's own position with unit scale.
                if (startData != null && startData.constructionSite)
                {
                    string name = startData.placeable.constructionSiteStructure.structName;
                    this.name = name;
                    StructureInstanceData singleData = new StructureInstanceData(name, chunkIndex.RealPositionToGrid(cubeInstance.transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk, WorldSupervisor.instance.GetWorldConfig().dataSize), Vector3.zero, cubeInstance.transform.eulerAngles.y, BiomChecker.WorldPositionToBiom(cubeInstance.transform.position), Vector3.one, true, "Player");
                    singleData.animateOnShow = true;
                    singleData.spawnedPlaceable = startData.placeable;
                    singleData.ingamePlaceableName = startData.placeable.placeableName;
                    singleData.isCenter = startData.isSpawningObject;
                    data = new List<StructureInstanceData>();
                    data.Add(singleData);
                }
                else
                {
                    foreach (StructureInstanceData sample in data)
                    {
                        sample.hasPlaceable = true;
                        sample.ingamePlaceableName = startData.placeable.placeableName;
                        sample.isCenter = startData.isSpawningObject;
                        sample.animateOnShow = true;
                    }
                }
            }
            // Writes into the chunk, then prepares onFinish, consumes one matching item and
            // records the stat.
            AddToChunk(baseStructure, region, cubeInstance.transform.position, UpdateAndReturnBounds(), data);
            SetPlayerValidPosition(region, cubeInstance);
            Manager.Get<Equipment.ItemManager>().playerItems.DecreaseItem(baseStructure.structName, 1);
            Manager.Get<StatsManager>().StructurePlaced();

            SoundSource source = GetComponent<SoundSource>();
            if (source)
            {
                source.PlayEffect("use");
            }
            // onFinish was just set by SetPlayerValidPosition, so it runs after DisableMode has
            // restored the camera, and its facing direction overrides the saved rotation.
            DisableMode();
            onFinish();

            // The quest action uses the lowercase name up to its first underscore, e.g.
            // "Wooden_Fence_A" gives "built.wooden".
            if (Manager.Contains<QuestManager>())
            {
                Manager.Get<QuestManager>().OnActionPerformed("built." + baseStructure.structName.ToLower().Split('_')[0]);
            }

        }
        /// <summary>
        /// Waits for the end of the frame, then invokes onFinish only if it is set.
        /// </summary>
        IEnumerator RunOnFinish()
        {
            yield return new WaitForEndOfFrame();
            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Converts a world position to a ChunkIndex with the configured chunk size and asks the
        /// ChunkCreator for that chunk.
        /// </summary>
        static Chunk GetChunk(Vector3 position)
        {
            ChunkCreator chunkCreator = WorldSupervisor.instance.chunkCreator;
            int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
            ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(position, sizeOfChunk);

            return chunkCreator.TryToGetChunk(chunkIndex);
        }

        /// <summary>
        /// Each colliding object resolves to a BasicStructure on itself or a parent; a structure
        /// hit by several colliders is removed only once.
        /// </summary>
        public void RemoveFromCube()
        {
            if (noCollision)
            {
                return;
            }
            List<BasicStructure> removedStructures = new List<BasicStructure>();
            foreach (GameObject item in colliderKeeper.collidingObjects)
            {
                if (item == null)
                {
                    continue;
                }

                BasicStructure structure = item.GetComponent<BasicStructure>();
                if (structure == null)
                {
                    structure = item.GetComponentInParent<BasicStructure>();
                }

                if (structure != null)
                {
                    if (removedStructures.Contains(structure))
                    {
                        continue;
                    }

                    removedStructures.Add(structure);
                    structure.Remove();
                }
            }
        }

        /// <summary>
        /// Flatten-type terrain effects claim the region first; the region, bounds and elements are
        /// then registered, and each element is force-placed.
        /// </summary>
        public static void AddToChunk(BaseStructure structure, AffectedRegion region, Vector3 position, Bounds bounds, List<StructureInstanceData> elements, bool updateNeighbours = true)
        {
            int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
            ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(position, sizeOfChunk);
            Chunk chunk = GetChunk(position);

            if (structure.terrainEffect == TerrainEffect.FlattenRange || structure.terrainEffect == TerrainEffect.FlattenRect)
            {
                WorldSupervisor.instance.sectorKeeper.UseAffectedRegion(chunkIndex, region);
            }
            chunk.structureGenerator.AddStructure(region, bounds, false, elements.ToArray());
            foreach (StructureInstanceData data in elements) {
                chunk.structureGenerator.ForcePlaceStructure(data);
            }
            if (updateNeighbours) {
                UpdateNeighbourChunks(chunk);
            }
        }

        /// <summary>
        /// The placed chunk is rebuilt at LOD 0, and each neighbour at its current LOD.
        /// </summary>
        private static void UpdateNeighbourChunks(Chunk chunk)
        {
            chunk.CreateChunk(0, true);
            foreach (ChunkIndex index in chunk.index.neighboursGrid)
            {
                Chunk currentChunk = WorldSupervisor.instance.chunkCreator.TryToGetChunk(index);
                currentChunk.CreateChunk(currentChunk.currentLodNumber, true);
            }
        }

        /// <summary>
        /// Must be called before a move is cancelled or applied for the saved data and index to be
        /// used.
        /// </summary>
        public static void PickedUpStructure(StructureInstanceData structureInstanceData, ChunkIndex index)
        {
            pickedUpInstanceData = structureInstanceData;
            pickedUpIndex = index;
        }

        /// <summary>
        /// The region is a square with side max(scale.x, scale.z) of the visual, starting one grid
        /// cell before the grid position of its lower corner; e.g. scale (4, 2, 3) at centre Y 5
        /// gives side 4 and posY 3.99.
        /// </summary>
        private AffectedRegion GetRegionFromCube()
        {
            int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
            int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
            ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(cubeInstance.transform.position, sizeOfChunk);
            float maxXZ = Mathf.Max(cubeVisual.transform.localScale.x, cubeVisual.transform.localScale.z);
            Vector2 areaSize = new Vector2(maxXZ, maxXZ);
            float posY = cubeVisual.transform.position.y - cubeVisual.transform.localScale.y * 0.5f - 0.01f;
            Vector2 pos = chunkIndex.RealPositionToGrid(cubeVisual.transform.position - cubeVisual.transform.localScale * 0.5f, sizeOfChunk, dataSize) - Vector2.one;
            AffectedRegion region = new AffectedRegion(null, new Rect(pos, areaSize));
            region.posY = posY;
            return region;
        }

        /// <summary>
        /// Moves the player away from the cube's centre along the cube-to-player direction, by the
        /// region's diagonal (about 5.66 for a 4 by 4 region), and places it at posY + 0.5 facing
        /// the cube.
        /// </summary>
        private void SetPlayerValidPosition(AffectedRegion placement, GameObject posCenter)
        {
            GameObject target = WorldSupervisor.instance.GetPlayerObject();
            Rect region = placement.region;
            float distance = Mathf.Sqrt(Mathf.Pow(region.width, 2) + Mathf.Pow(region.height, 2));
            Vector3 v = target.transform.position - posCenter.transform.position;
            v.Normalize();
            // The centre is copied into a local so the deferred delegate does not read the cube
            // object later.
            Vector3 posCenterPosition = posCenter.transform.position;
            onFinish = delegate
            {
                target.transform.position = (posCenterPosition + distance * v).WithY(placement.posY + 0.5F);
                Vector3 to = (posCenterPosition - target.transform.position).WithY(0);
                Quaternion q = Quaternion.LookRotation(to);
                WorldSupervisor.instance.GetPlayerScript().cameraController.SetYRot(q.eulerAngles.y);
                CameraCache.mainCamera.transform.eulerAngles = CameraCache.mainCamera.transform.eulerAngles.WithY(q.eulerAngles.y);
            };
        }
    }
}
