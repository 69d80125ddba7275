/*
 * Lets the player position a structure's prefab as a translucent preview in front of them and then
 * write it into the world's chunk data. The static ActivateMode saves the start data and the
 * player's current modes, then switches to furniture mode. OnSetActive spawns the preview parented
 * to the player. Each frame, Update rotates, positions, raises or lowers it and re-evaluates
 * whether it may be placed, tinting the box to match. Apply commits the structure, while Cancel
 * and OnMoveCancel leave the mode. For a picked-up move, PickedUpStructure must have stored the
 * original data and index first, because OnDeactivate and OnMoveCancel put it back from them.
 */
using System;
using System.Collections.Generic;
using Audio;
using Common;
using Common.Managers.States;
using Common.Managers;
using Common.Utils;
using UnityEngine;
using UnityEngine.UI;
using Common.GameUI;
using Equipment;

namespace Menu
{
	public class FurniturePlacingModule : GameplayModule
	{
		public float raycastRange = 20f;
		public float maxDistance = 5f;
		public float allowedYDiff = 6f;
		/// <summary>
		/// Colors of the preview box; Init forces both alphas to 0.25 so the box stays translucent
		/// over the furniture.
		/// </summary>
		public Color allowedColor = Color.green;
		public Color disabledColor = Color.red;
		/// <summary>
		/// rotAngle is the degrees per step and rotTime the minimum seconds between steps when
		/// rotating on the grid, e.g. 15° at most every 0.15 s while a button is held.
		/// </summary>
		public float rotAngle = 15f;
		public float rotTime = 0.15f;
		/// <summary>
		/// Copied into RoundPosition.rounding every frame by Update, so changing it takes effect on
		/// the live preview.
		/// </summary>
		public float gridRounding = 1f;
		private GameObject prefabInstance;
		private YPositionKeeper yKeepper;
		private TriggerIndicator addedCollider;
		private GameObject box;
		public SimpleRepeatButton rotateClockwise;
		public SimpleRepeatButton rotateCounterClockwise;
		public Button cancel;
		public Button apply;
		public Button onMoveCancel;
		public GameObject DebugPanel;
		public SimpleRepeatButton moveUp;
		public SimpleRepeatButton moveDown;
		public bool noCollision;
		public float minDistance;
		/// <summary>
		/// These statics are filled by the static ActivateMode and PickedUpStructure before the
		/// module instance runs, and are shared by every instance.
		/// </summary>
		private static FurniturePlacingModuleStartData startData;
		private static StructureInstanceData pickedUpInstanceData;
		private static ChunkIndex pickedUpIndex;
		public RoundPosition roundPos;
		private static CameraType cameraModeToReturn;
		private StructureInfo structureInfo;
		private static PlayerMode playerModeToReturn;
		private static PlayerMovement.MovementModeInformation movementModeToReturn;
		private bool placingAllowed = true;
		private bool chunkOwned = true;
		/// <summary>
		/// True only for picked-up structures; when still set at OnDeactivate, the original
		/// structure is placed back where it was taken from.
		/// </summary>
		private bool shouldPutBack = true;
		/// <summary>
		/// Renderer bounds of the preview, measured once at spawn; they size the box, the distance
		/// limits, the height offset and the terrain region.
		/// </summary>
		private Bounds instanceBounds;
		/// <summary>
		/// Time.time of the last grid rotation step in each direction, used to rate-limit held
		/// buttons.
		/// </summary>
		private float rotateClockwiseTime;
		private float rotateCounterClockwiseTime;

		public override void Init(GameplayState gameplay)
		{
			allowedColor.a = 0.25f;
			disabledColor.a = 0.25f;
			base.Init(gameplay);
			onMoveCancel.onClick.AddListener(() =>
			{
				OnMoveCancel();
			});
			cancel.onClick.AddListener(() =>
			{
				Cancel();
			});
			apply.onClick.AddListener(() =>
			{
				Apply();
			});
			// The debug panel is shown only when running in the editor.
			DebugPanel.SetActive(Application.isEditor);
		}
		private void SpawnPrefab(GameObject prefab, Vector3 position)
		{
			// X and z are rounded to whole units, e.g. (2.6, 1, -0.4) becomes (3, 1, 0).
			position = new Vector3(Mathf.RoundToInt(position.x), position.y, Mathf.RoundToInt(position.z));
			prefabInstance = Instantiate(prefab);
			// The preview's Interactable, the first one found in its children, is switched off.
			// All of its colliders are disabled below, so only the added trigger box registers
			// overlaps.
			Interactable interactable = prefabInstance.GetComponentInChildren<Interactable>();
			if (interactable != null)
			{
				interactable.enabled = false;
			}
			instanceBounds = RenderersBounds.MaximumBounds(prefabInstance);
			foreach (Collider collider in prefabInstance.GetComponentsInChildren<Collider>())
			{
				collider.enabled = false;
			}
			// CreatePrimitive already gives the cube a BoxCollider, which GetOrAddComponent
			// reuses. The cube is 1% larger than the bounds and drawn additively, while its
			// trigger is shrunk to 85% of the cube in each axis.
			box = GameObject.CreatePrimitive(PrimitiveType.Cube);
			box.transform.parent = prefabInstance.transform;
			box.transform.localPosition = instanceBounds.center;
			box.transform.localScale = instanceBounds.size * 1.01f;
			box.GetComponent<MeshRenderer>().material.shader = Shader.Find("Particles/Additive");
			BoxCollider boxCollider = box.GetOrAddComponent<BoxCollider>();
			boxCollider.isTrigger = true;
			boxCollider.size *= 0.85f;
			// TriggerIndicator.active is what CheckIfCanPlace reads as "overlapping something".
			addedCollider = box.AddComponent<TriggerIndicator>();
			// maxDistance becomes twice BiggestAxis of the bounds size and minDistance becomes
			// SmallestAxis of it; SetObjectPosition clamps the preview's forward offset between
			// the two.
			maxDistance = instanceBounds.size.BiggestAxis() * 2f;
			minDistance = instanceBounds.size.SmallestAxis();
			// Parented to the player so it follows them, starting maxDistance ahead and raised by
			// half its height.
			prefabInstance.transform.SetParent(WorldSupervisor.instance.GetPlayerObject().transform);
			prefabInstance.transform.localPosition = new Vector3(0f, instanceBounds.size.y * 0.5f, maxDistance);
			prefabInstance.transform.localScale = Vector3.one;
			yKeepper = prefabInstance.AddComponent<YPositionKeeper>();
			yKeepper.upSpeed = 0.1f;
			yKeepper.height = 0.01f;
			// The keeper samples the ground at the centre and at four diagonal offsets of ±0.5.
			yKeepper.raycastPoints.Clear();
			yKeepper.raycastPoints.Add(new Vector3(0f, 0f, 0f));
			yKeepper.raycastPoints.Add(new Vector3(0.5f, 0f, 0.5f));
			yKeepper.raycastPoints.Add(new Vector3(-0.5f, 0f, 0.5f));
			yKeepper.raycastPoints.Add(new Vector3(0.5f, 0f, -0.5f));
			yKeepper.raycastPoints.Add(new Vector3(-0.5f, 0f, -0.5f));
			AddGridSnap();
			WorldSupervisor.instance.GetPlayerScript().TryToUpdateGameplay();
		}
		public void AddGridSnap()
		{
			// Snapping is added only when the furnitureOnGrid setting is on; otherwise roundPos
			// stays null, Update skips it and rotation is free.
			if (ToggleEditorSaving.furnitureOnGrid)
			{
				roundPos = prefabInstance.GetOrAddComponent<RoundPosition>();
				roundPos.rounding = gridRounding;
			}
		}
		public override void OnSetActive(ModuleStartData data)
		{
			// A fresh placement (no start data, or pickedUp false) must never restore anything on
			// deactivate.
			shouldPutBack = startData != null && startData.pickedUp;
			// The data is taken to be StructureModeData. If its baseStructure is not a
			// StructureInfo, the mode is left at once.
			StructureModeData structureModeData = data as StructureModeData;
			structureInfo = (structureModeData.baseStructure as StructureInfo);
			if (structureInfo == null)
			{
				DisableMode();
				return;
			}
			// The move-cancel button appears only when moving an already placed structure.
			onMoveCancel.gameObject.SetActive(startData != null && startData.pickedUp);
			SpawnPrefab(structureInfo.prefab, WorldSupervisor.instance.GetPlayerPosition());
			UpdateGameplayButtons();
			SoundSource sound = GetComponent<SoundSource>();
			if (sound)
			{
				sound.PlayEffect("use");
			}
		}

		private void Update()
		{
			RotateClockwise();
			RotateCounterClockwise();
			SetObjectPosition();
			MoveDown();
			MoveUp();
			CheckIfCanPlace();
			if (roundPos != null)
			{
				roundPos.rounding = gridRounding;
			}
		}
		public void CheckIfCanPlace()
		{
			// With noCollision set, placingAllowed and chunkOwned keep their previous values and
			// nothing is rechecked.
			if (noCollision)
			{
				return;
			}
			Chunk chunk = GetChunk(prefabInstance.transform.position);
			chunkOwned = CanPlace(chunk, prefabInstance.transform.position);
			if (addedCollider == null)
			{
				return;
			}
			// Placing is allowed only when the trigger box reports no overlap and the chunk check
			// passes.
			EnablePlacing(!addedCollider.active && chunkOwned);
		}
		private bool CanPlace(Chunk chunk, Vector3 position)
		{
			// The check passes outright when no SoftCurrencyManager is registered or chunks are
			// not being sold; only otherwise is the chunk asked about the "Player" owner.
			return !Manager.Contains<SoftCurrencyManager>() || !Manager.Get<SoftCurrencyManager>().chunksSold || chunk.CanIPlaceOnThisChunk(position, "Player");
		}
		private static Chunk GetChunk(Vector3 position)
		{
			ChunkCreator chunkCreator = WorldSupervisor.instance.chunkCreator;
			int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
			ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(position, sizeOfChunk);
			return chunkCreator.TryToGetChunk(chunkIndex);
		}
		public void SetObjectPosition()
		{
			if (prefabInstance == null)
			{
				return;
			}
			RaycastHit raycastHit;
			// The ray goes from the main camera along its forward axis, up to raycastRange,
			// against the furniture mask. On a hit, the preview's bottom rests on the hit point: y
			// is the hit y plus half the height, and z is the hit z.
			if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out raycastHit, raycastRange, LayerConst.GetFurnitureMask()))
			{
				prefabInstance.transform.position = new Vector3(prefabInstance.transform.position.x, raycastHit.point.y + instanceBounds.extents.y, raycastHit.point.z);
			}
			// In the player's local space, x is then forced to 0 and z is clamped. For example,
			// with min 1 and max 6, a hit that puts it at local z 9 ends at 6.
			prefabInstance.transform.localPosition = new Vector3(0f, prefabInstance.transform.localPosition.y, Mathf.Clamp(prefabInstance.transform.localPosition.z, minDistance, maxDistance));
		}
		public override void OnDeactivate()
		{
			// Re-attaches the placeable info from the start data and re-places the original copy
			// at its old chunk index. The preview is destroyed in every case.
			if (shouldPutBack)
			{
				pickedUpInstanceData.spawnedPlaceable = startData.placeable;
				pickedUpInstanceData.isCenter = startData.isSpawningObject;
				pickedUpInstanceData.ingamePlaceableName = startData.placeable != null ? startData.placeable.placeableName : string.Empty;
				pickedUpInstanceData.animateOnShow = true;
				structureInfo.Place(pickedUpIndex, pickedUpInstanceData);
			}
			DestroyUtil.DestroyIfNotNull(prefabInstance);
		}

		public static void ActivateMode(BaseStructure baseStructure, FurniturePlacingModuleStartData _startData = null)
		{
			PlayerController playerScript = WorldSupervisor.instance.GetPlayerScript();
			// A null _startData means a fresh placement from the inventory, which Apply then
			// charges one item for.
			startData = _startData;
			// The current player and movement modes are saved for DisableMode to restore.
			playerModeToReturn = playerScript.currentPlayerMode;
			movementModeToReturn = playerScript.currentMovementModeInformation;
			playerScript.ChangePlayerMode(PlayerMode.GetFurnitureMode(baseStructure));
			playerScript.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.WalkNoFly, true));
			playerScript.TryToUpdateGameplay();
		}

		public static void DisableMode()
		{
			PlayerController playerScript = WorldSupervisor.instance.GetPlayerScript();
			playerScript.ChangePlayerMode(playerModeToReturn);
			playerScript.ChangeMovementType(movementModeToReturn);
			playerScript.TryToUpdateGameplay();
		}

		public static void PickedUpStructure(StructureInstanceData structureInstanceData, ChunkIndex index)
		{
			pickedUpInstanceData = structureInstanceData;
			pickedUpIndex = index;
		}

		private void RotateClockwise()
		{
			if (prefabInstance != null && rotateClockwise.pressed)
			{
				if (!ToggleEditorSaving.furnitureOnGrid)
				{
					// Free mode turns 1° per frame while held. Grid mode subtracts rotAngle from
					// RoundPosition.keepedY instead, once per rotTime.
					prefabInstance.transform.Rotate(0f, 1f, 0f);
				}
				else if (Time.time > rotateClockwiseTime + rotTime)
				{
					prefabInstance.GetComponent<RoundPosition>().keepedY -= rotAngle;
					rotateClockwiseTime = Time.time;
				}
			}
		}

		private void MoveDown()
		{
			if (prefabInstance != null && moveDown.pressed)
			{
				// The first height change switches the trigger collider off, and nothing here
				// turns it back on. upSpeed is zeroed and the height drops 0.01 per frame while
				// the button is held.
				BoxCollider boxCollider = box.GetComponentInChildren<BoxCollider>();
				boxCollider.enabled = false;
				YPositionKeeper keeper = prefabInstance.GetComponent<YPositionKeeper>();
				keeper.upSpeed = 0f;
				keeper.height -= 0.01f;
			}
		}

		private void MoveUp()
		{
			if (prefabInstance != null && moveUp.pressed)
			{
				// Same as MoveDown, but the height rises by 0.01 per frame.
				BoxCollider boxCollider = box.GetComponentInChildren<BoxCollider>();
				boxCollider.enabled = false;
				YPositionKeeper keeper = prefabInstance.GetComponent<YPositionKeeper>();
				keeper.upSpeed = 0f;
				keeper.height += 0.01f;
			}
		}

		private void RotateCounterClockwise()
		{
			if (prefabInstance != null && rotateCounterClockwise.pressed)
			{
				if (!ToggleEditorSaving.furnitureOnGrid)
				{
					prefabInstance.transform.Rotate(0f, -1f, 0f);
				}
				else if (Time.time > rotateCounterClockwiseTime + rotTime)
				{
					// Mirror of RotateClockwise: -1° per frame free, or +rotAngle on keepedY on
					// the grid.
					prefabInstance.GetComponent<RoundPosition>().keepedY += rotAngle;
					rotateCounterClockwiseTime = Time.time;
				}
			}
		}
		private void Cancel()
		{
			// Clearing the flag first means a later OnDeactivate skips the put-back.
			shouldPutBack = false;
			DisableMode();
		}
		private void OnMoveCancel()
		{
			// The structure is put back here directly, so the flag is cleared to stop OnDeactivate
			// from placing it a second time.
			shouldPutBack = false;
			pickedUpInstanceData.spawnedPlaceable = startData.placeable;
			pickedUpInstanceData.isCenter = startData.isSpawningObject;
			pickedUpInstanceData.ingamePlaceableName = startData.placeable != null ? startData.placeable.placeableName : string.Empty;
			pickedUpInstanceData.animateOnShow = true;
			structureInfo.Place(pickedUpIndex, pickedUpInstanceData);
			DisableMode();
		}
		private void EnablePlacing(bool placing)
		{
			if (prefabInstance != null)
			{
				// _TintColor is the color property of the Particles/Additive shader assigned to
				// the box in SpawnPrefab.
				box.GetComponent<MeshRenderer>().material.SetColor("_TintColor", (!placingAllowed) ? disabledColor : allowedColor);
			}
			placingAllowed = placing;
		}
		private StructureInstanceData CreateStructureData()
		{
			int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
			int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
			// The grid position is relative to the chunk containing the preview. Only the yaw is
			// kept, and yPosition stores the exact height that the 2D grid position lacks. The
			// owner is "Player".
			ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(prefabInstance.transform.position, sizeOfChunk);
			Vector2 grid = chunkIndex.RealPositionToGrid(prefabInstance.transform.position, sizeOfChunk, dataSize);
			StructureInstanceData structureInstanceData = new StructureInstanceData(structureInfo.structName, grid, Vector3.zero, prefabInstance.transform.eulerAngles.y, BiomChecker.WorldPositionToBiom(prefabInstance.transform.position), prefabInstance.transform.lossyScale, true, "Player");
			structureInstanceData.animateOnShow = true;
			structureInstanceData.yPosition = prefabInstance.transform.position.y;
			// A moved structure keeps its buildNumber whenever pickedUpInstanceData is set.
			if (pickedUpInstanceData != null)
			{
				structureInstanceData.buildNumber = pickedUpInstanceData.buildNumber;
			}
			return structureInstanceData;
		}
		private void ShowChunkNotOwnedPopup()
		{
			StateMachineManager stateMachineManager = Manager.Get<StateMachineManager>();
			string text = Manager.Get<TranslationsManager>().GetText("error.landnotowned", "You don't own this land");
			// Both actions of the popup just pop it; the English text is the fallback when no
			// translation exists.
			stateMachineManager.PushState<GenericPopupState>(GenericPopupState.GenericPopupStart.OnlyTextAndActions(text, delegate
			{
				Manager.Get<StateMachineManager>().PopState();
			}, delegate
			{
				Manager.Get<StateMachineManager>().PopState();
			}));
		}
		private void Apply()
		{
			// Ownership is checked before overlap, so an unowned chunk always shows the popup,
			// even where placement is otherwise blocked.
			if (!chunkOwned)
			{
				ShowChunkNotOwnedPopup();
				return;
			}
			if (!placingAllowed)
			{
				return;
			}
			// Once committed, deactivating must not restore the old copy.
			shouldPutBack = false;
			AffectedRegion region = GetRegionFromObject();
			List<StructureInstanceData> list = new List<StructureInstanceData>();
			list.Add(CreateStructureData());
			// With a placeable attached, the list is replaced by one entry at the same grid
			// position. A construction site uses the site structure's name; otherwise the prefabID
			// is used and the entry is flagged hasPlaceable. The assignment to name renames this
			// module's GameObject.
			if (startData != null && startData.placeable != null)
			{
				structureInfo.OnPlaced(startData.constructionSite);
				StructureInstanceData structureInstanceData;
				string structName;
				if (startData.constructionSite)
				{
					structName = startData.placeable.constructionSiteStructure.structName;
					name = structName;
					structureInstanceData = new StructureInstanceData(structName, list[0].placePosition, Vector3.zero, prefabInstance.transform.eulerAngles.y, BiomChecker.WorldPositionToBiom(prefabInstance.transform.position), prefabInstance.transform.lossyScale);
				}
				else
				{
					structName = list[0].prefabID;
					name = structName;
					structureInstanceData = new StructureInstanceData(structName, list[0].placePosition, Vector3.zero, prefabInstance.transform.eulerAngles.y, BiomChecker.WorldPositionToBiom(prefabInstance.transform.position), prefabInstance.transform.lossyScale);
					structureInstanceData.hasPlaceable = true;
				}
				structureInstanceData.animateOnShow = true;
				structureInstanceData.spawnedPlaceable = startData.placeable;
				structureInstanceData.isCenter = startData.isSpawningObject;
				structureInstanceData.ingamePlaceableName = startData.placeable.placeableName;
				list = new List<StructureInstanceData>();
				list.Add(structureInstanceData);
			}
			AddToChunk(structureInfo, region, prefabInstance.transform.position, list);
			// An inventory item is consumed only for fresh placements; moving a picked-up
			// structure costs nothing.
			if (startData == null || !startData.pickedUp)
			{
				Manager.Get<ItemManager>().playerItems.DecreaseItem(structureInfo.structName, 1);
			}
			Manager.Get<StatsManager>().StructurePlaced();
			// Outside the editor, the mode ends after each placement; in the editor it stays open
			// for repeated placements.
			if (!Application.isEditor)
			{
				Cancel();
			}
		}
		public static void AddToChunk(StructureInfo structureInfo, AffectedRegion region, Vector3 position, List<StructureInstanceData> elements)
		{
			ChunkCreator chunkCreator = WorldSupervisor.instance.chunkCreator;
			int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
			ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(position, sizeOfChunk);
			Chunk chunk = chunkCreator.TryToGetChunk(chunkIndex);
			// Only the two flatten effects register the region with the sector keeper, before the
			// structures are added.
			if (structureInfo.terrainEffect == Structures.TerrainEffect.FlattenRange || structureInfo.terrainEffect == Structures.TerrainEffect.FlattenRect)
			{
				WorldSupervisor.instance.sectorKeeper.UseAffectedRegion(chunkIndex, region);
			}
			// All elements are added in one call with the region, then each is force-placed
			// individually.
			chunk.structureGenerator.AddStructure(region, default(Bounds), false, elements.ToArray());
			foreach (StructureInstanceData item in elements)
			{
				chunk.structureGenerator.ForcePlaceStructure(item);
			}
		}
		private AffectedRegion GetRegionFromObject()
		{
			int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
			int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
			ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(prefabInstance.transform.position, sizeOfChunk);
			// The footprint is a square whose side is the larger horizontal size, e.g. bounds 2×3
			// give a 3×3 region.
			Vector2 size = new Vector2(Mathf.Max(instanceBounds.size.x, instanceBounds.size.z), Mathf.Max(instanceBounds.size.x, instanceBounds.size.z));
			// The region height sits 0.01 below the preview's bottom.
			float posY = prefabInstance.transform.position.y + instanceBounds.min.y - 0.01f;
			// The min corner is the grid position of the bounds' lower corner, shifted one cell
			// back on both axes.
			Vector2 min = chunkIndex.RealPositionToGrid(prefabInstance.transform.position + instanceBounds.min, sizeOfChunk, dataSize) - Vector2.one;
			Rect rect = new Rect(min, size);
			AffectedRegion affectedRegion = new AffectedRegion(null, rect);
			affectedRegion.posY = posY;
			Vector3 pos = new Vector3(affectedRegion.region.center.x, posY, affectedRegion.region.center.y);
			// A debug sphere marks the region centre at posY.
			MonoBehaviourSingleton<DebugSphereDrawer>.get.debugSpheres.Add(new DebugSphere(pos));
			return affectedRegion;
		}

		private void OnDisable()
		{
			// The preview is destroyed whenever the module is disabled, not only on deactivate.
			DestroyUtil.DestroyIfNotNull(prefabInstance);
		}
	}
}
