/*
 * Lets the player reshape the world at runtime with a brush object parented to the player: it
 * raises, lowers and flattens terrain, paints biome colors, and removes structures. The static
 * ActivateMode and DeactivateMode switch the player controller into an editing mode and back,
 * keeping the previous modes in static fields so they can be restored. Init wires the dropdowns
 * and sliders, and OnSetActive spawns the brush and hooks the close button. Update then polls the
 * repeat buttons every updateFrequency seconds. Height edits read a square block of heights around
 * the brush, change it with a circular falloff, write it as colors into the runtime heightmap
 * texture, and rebuild the chunk under the brush and its neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.GameUI;
using Common.Utils;
using Menu.Market;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using WorldGenerator;
using Random = UnityEngine.Random;

namespace Menu
{
    public class TerrainEditingModule : GameplayModule
    {
        /// <summary>
        /// Shared across instances and checked by ActivateMode and DeactivateMode, so repeated
        /// calls cannot overwrite the saved player and movement modes with the editing mode itself.
        /// </summary>
        public static bool isActive;
        /// <summary>
        /// Values are cast straight from the mode dropdown index, so their order must match the
        /// order of the dropdown options.
        /// </summary>
        private enum EditMode {Flatten, Round, Delete, Paint}
        
        public float falloffMultiplier = 0.7f;
        public float falloffIncrement = -1;

        /// <summary>
        /// Lower bound for the brush's local forward offset in SetObjectPosition; maxDistance is
        /// both the spawn offset and the upper bound.
        /// </summary>
        public float minDistance;
        /// <summary>
        /// Target height that FlattenInCircles writes inside the brush circle; the flatten slider
        /// overwrites it.
        /// </summary>
        public float flattenHeight = 0.1f;
        public float maxDistance = 10f;
        public float raycastRange = 20f;
        /// <summary>
        /// Height added at full strength per tick by raise, or subtracted by lower; the falloff in
        /// GetMultiplier scales it down toward the brush edge.
        /// </summary>
        public float editingVal = 1f;
        /// <summary>
        /// Seconds between polls of the buttons, so the editing rate follows this value and not the
        /// frame rate.
        /// </summary>
        public float updateFrequency = 0.2f;
        /// <summary>
        /// Used both in world units (the brush is scaled to 1.5 times this on x and z) and as the
        /// side length, in data cells, of the edited block.
        /// </summary>
        public float brushSize = 10;
        public float brushSizeIncrement = 0.5f;
        /// <summary>
        /// Counts down by frame time; it starts at zero, so the first Update polls immediately.
        /// </summary>
        private float timer = 0;
        private Texture2D runtimeHeightMapTexture;

        public GameObject brushPrefab;
        public SimpleRepeatButton brushSizeUp;
        public SimpleRepeatButton brushSizeDown;
        public Button closeButton;
        public SimpleRepeatButton flattenTerrain;
        public SimpleRepeatButton lowerTerrain;
        public SimpleRepeatButton upTerrain;
        public SimpleRepeatButton deleteButton;
        public SimpleRepeatButton paintButton;

        /// <summary>
        /// Null until OnSetActive spawns it; every edit method checks it first.
        /// </summary>
        private GameObject brushInstance;
        
        public Dropdown modeDropdown;
        public Dropdown biomDropdown;
        public Slider flattenHeightSlider;
        public Slider sunSlider;

        public List<GameObject> flattenModeObjects;
        public List<GameObject> roundBrushObjects;
        public List<GameObject> deleteObjects;
        public List<GameObject> paintObjects;

        /// <summary>
        /// Maps each edit mode to the UI objects shown only in that mode; Init must fill it before
        /// ActivateModeGameObjects indexes it.
        /// </summary>
        private Dictionary<EditMode, List<GameObject>> objectsToActivatePerMode =
            new Dictionary<EditMode, List<GameObject>>();

        private static CameraType cameraModeToReturn;
        /// <summary>
        /// These are static so that the static DeactivateMode can restore what ActivateMode saved.
        /// </summary>
        private static PlayerMode playerModeToReturn;
        private static PlayerMovement.MovementModeInformation movementModeToReturn;

        /// <summary>
        /// Keeps the enum's default value until the biome dropdown changes.
        /// </summary>
        private PixelColorsProvider.PixelType selectedColor;

        public override void Init(GameplayState gameplay)
        {
            base.Init(gameplay);

            
            objectsToActivatePerMode[EditMode.Flatten] = flattenModeObjects;
            objectsToActivatePerMode[EditMode.Round] = roundBrushObjects;
            objectsToActivatePerMode[EditMode.Delete] = deleteObjects;
            objectsToActivatePerMode[EditMode.Paint] = paintObjects;
            // Applying the dropdown's current value before adding the listener makes the visible
            // UI objects match the initial selection.
            OnDropdownValueChanged(modeDropdown.value);
            modeDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
            flattenHeightSlider.onValueChanged.AddListener((float value) => { flattenHeight = value; });
            // The sun slider drives the sun supervisor's time multiplier over a range of 1 to
            // 1000.
            sunSlider.minValue = 1;
            sunSlider.maxValue = 1000;
            sunSlider.onValueChanged.AddListener((float value) =>
            {
                WorldSupervisor.instance.sunSupervisor.timeMul = value;
            });
            
            // Populate for the dropdown the biom
            var optionDataList = new List<Dropdown.OptionData>();
            // Options are listed in enum order; OnBiomDropDownValueChanged turns the chosen index
            // back into a pixel type through PixelColorsProvider.
            foreach (var pixelType in Enum.GetValues(typeof(PixelColorsProvider.PixelType)))
            {
                var optionData = new Dropdown.OptionData
                {
                    text = pixelType.ToString()
                };
                optionDataList.Add(optionData);
            }
            biomDropdown.AddOptions(optionDataList);
            
            // Add a listener to the dropdown to handle changes
            biomDropdown.onValueChanged.AddListener(OnBiomDropDownValueChanged);
        }

        public void OnDropdownValueChanged(int value)
        {
            // An index with no EditMode entry in the dictionary makes the lookup in
            // ActivateModeGameObjects throw KeyNotFoundException.
            ActivateModeGameObjects((EditMode) value);
        }
        
        // Function to handle the dropdown value change
        public void OnBiomDropDownValueChanged(int value)
        {
            selectedColor = PixelColorsProvider.GetPixelTypeFromEnumeration(value);
        }

        /// <summary>
        /// Every list is hidden before the selected one is shown, so an object that appears in
        /// several lists stays active whenever it belongs to the selected mode.
        /// </summary>
        private void ActivateModeGameObjects(EditMode mode)
        {
            // Disable all GameObjects from all lists
            foreach (var kvp in objectsToActivatePerMode)
            {
                foreach (var obj in kvp.Value)
                {
                    obj.SetActive(false);
                }
            }

            // Enable the GameObjects for the selected mode
            foreach (var obj in objectsToActivatePerMode[mode])
            {
                obj.SetActive(true);
            }
        }

        /// <summary>
        /// Each action checks its own button, so several held buttons all apply in one tick, in the
        /// order below. Brush size changes take effect after raise and lower but before flatten,
        /// delete and paint. With updateFrequency 0.2, a held button acts about five times a
        /// second.
        /// </summary>
        private void Update()
        {
            if (timer <= 0)
            {
                timer = updateFrequency;
                LowerTerrain();
                UpTerrain();
                BrushSizeDown();
                BrushSizeUp();
                FlattenTerrain();
                DeleteObjects();
                PaintOnMap(PixelColorsProvider.GetColor(selectedColor));
            }

            timer -= Time.deltaTime;
        }

        public override void OnSetActive(ModuleStartData data)
        {
            base.OnSetActive(data);
            SpawnBrush();
            runtimeHeightMapTexture = WorldSupervisor.instance.sectorKeeper.runtimeHeightMapTexture;
            closeButton.onClick.AddListener(() => { DeactivateMode(); });
        }

        /// <summary>
        /// Unity's overloaded equality makes a destroyed object compare equal to null, so the brush
        /// null checks stop edits even though the field keeps its reference.
        /// </summary>
        public override void OnDeactivate()
        {
            if (brushInstance != null)
            {
                Destroy(brushInstance);
            }
        }

        /// <summary>
        /// Saves the current player and movement modes, then switches to the terrain editing mode
        /// with simple walking movement; TryToUpdateGameplay applies the change.
        /// </summary>
        public static void ActivateMode()
        {
            if(isActive) return;
            isActive = true;
            PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();
            playerModeToReturn = playerController.currentPlayerMode;
            movementModeToReturn = playerController.currentMovementModeInformation;
            playerController.ChangePlayerMode(PlayerMode.GetTerrainEditingMode());
            playerController.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Walking, true));
            playerController.TryToUpdateGameplay();
        }

        /// <summary>
        /// Puts back the modes saved by ActivateMode; it does nothing when editing is not active.
        /// </summary>
        public static void DeactivateMode()
        {
            if(!isActive) return;
            isActive = false;
            PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();
            playerController.ChangePlayerMode(playerModeToReturn);
            playerController.ChangeMovementType(movementModeToReturn);
            playerController.TryToUpdateGameplay();
        }

        /// <summary>
        /// The brush is parented to the player and placed maxDistance forward and 0.2 up in local
        /// space, so it moves with the player. For example, a brushSize of 10 gives a brush 15
        /// units wide.
        /// </summary>
        private void SpawnBrush()
        {
            Vector3 playerPosition = WorldSupervisor.instance.GetPlayerPosition();
            brushInstance = Instantiate(brushPrefab);
            brushInstance.transform.SetParent(WorldSupervisor.instance.GetPlayerObject().transform);
            brushInstance.transform.localPosition = new Vector3(0, 0.2f, maxDistance);
            brushInstance.transform.localScale = new Vector3(brushSize*1.5f, 1, brushSize*1.5f);

        }

        /// <summary>
        /// On a terrain hit from the main camera, the brush takes the hit's z and a height
        /// brushSize above the hit, keeping its world x. Afterwards the local x is reset to 0 and
        /// the local z is clamped to the range minDistance to maxDistance.
        /// </summary>
        public void SetObjectPosition()
        {
            if (brushInstance == null) return;

            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out RaycastHit hit, raycastRange, LayerConst.GetTerrainLayerMask()))
            {
                brushInstance.transform.position = new Vector3(brushInstance.transform.position.x,
                    hit.point.y + brushSize, hit.point.z);
            }

            brushInstance.transform.localPosition = new Vector3(0, brushInstance.transform.localPosition.y, Mathf.Clamp(brushInstance.transform.localPosition.z,minDistance, maxDistance));
        }

        private void LowerTerrain()
        {
            if (brushInstance != null)
            {
                if (lowerTerrain.pressed)
                {
                    // Negative increment: GoInCircles adds it, so the terrain sinks.
                    SetOnHeightMap(-editingVal);
                }


            }
        }

        private void UpTerrain()
        {
            if (brushInstance != null)
            {
                if (upTerrain.pressed)
                {
                    SetOnHeightMap(editingVal);
                }
            }
        }

        private void FlattenTerrain()
        {
            if (brushInstance != null)
            {
                if (flattenTerrain.pressed)
                {
                    SetFlatOnHeightMap();
                }


            }
        }

        private void BrushSizeUp()
        {
            if (brushInstance != null)
            {
                if(brushSizeUp.pressed)
                {
                    // There is no upper limit here; only shrinking is bounded.
                    brushSize += brushSizeIncrement;
                    brushInstance.transform.localScale = new Vector3(brushSize*1.5f, 1, brushSize*1.5f);
                }
            }
        }
        
        private void BrushSizeDown()
        {
            if (brushInstance != null)
            {
                if(brushSizeDown.pressed)
                {
                    // Floored at 1. For example, 1.3 minus 0.5 gives 1, not 0.8.
                    brushSize = Mathf.Max(1f, brushSize - brushSizeIncrement);
                    brushInstance.transform.localScale = new Vector3(brushSize*1.5f, 1, brushSize*1.5f);
                }
            }
        }

        private void DeleteObjects()
        {
            if (brushInstance != null)
            {
                if (deleteButton.pressed)
                {
                    int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
                    int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
                    ChunkCreator chunkCreator = WorldSupervisor.instance.chunkCreator;
                    ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(brushInstance.transform.position, sizeOfChunk);
                    Chunk chunk = chunkCreator.TryToGetChunk(chunkIndex);
                    // Starts from the brush's corner, its position minus half its scale, converted
                    // to grid coordinates inside the chunk and shifted back by one cell. The
                    // removal rectangle then spans brushSize cells per side from there.
                    Vector2 dataPos = chunkIndex.RealPositionToGrid(brushInstance.transform.position - brushInstance.transform.localScale*0.5f, sizeOfChunk, dataSize) - Vector2.one;
                    AffectedRegion region = new AffectedRegion
                        (
                            null,
                            new Rect(dataPos,
                                new Vector2(brushSize, brushSize))
                        );


                    chunk.structureGenerator.RemoveStructures(region, brushInstance.MaximumBounds());
                }
            }
        }

        private void PaintOnMap(Color col)
        {
            // Paints a square of brushSize/2 cells, offset by brushSize/4 so that it is centered
            // on the brush. For example, brushSize 10 gives a 5 by 5 square from pos minus 2 to
            // pos plus 2, using integer division.
            if (paintButton.pressed && brushInstance != null)
            {
                WorldSupervisor.instance.sectorKeeper.SetBiomDirty();
                int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
                int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
                var chunkIndex = ChunkIndex.GetFromPosition(brushInstance.transform.position, sizeOfChunk);

                var pos = WorldSupervisor.instance.GetDataPosition(brushInstance.transform.position);
                pos.x -= (int)brushSize/4;
                pos.y -= (int)brushSize/4;
                WorldSupervisor.instance.sectorKeeper.SetColors(pos, col,  (int)brushSize / 2, (int)brushSize/2);

                // The chunk is fetched through the chunkIndexToChunk indexer, which needs the
                // chunk under the brush to be present.
                UpdateChunk(WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[chunkIndex]);
            }
        }

        /// <summary>
        /// Takes a block of (int)brushSize cells per side centered on the brush's data position.
        /// For example, brushSize 10.5 gives an offset of 5 and a 10 by 10 block. SetPixels needs
        /// the color array length to equal width times height, and it does, because FloorToInt and
        /// the int cast agree for positive sizes. Apply uploads the changed pixels to the GPU.
        /// </summary>
        private void SetOnHeightMap(float increment)
        {
            
            WorldSupervisor.instance.sectorKeeper.SetMapDirty();
            int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
            int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
            var chunkIndex = ChunkIndex.GetFromPosition(brushInstance.transform.position, sizeOfChunk);

            var pos = WorldSupervisor.instance.GetDataPosition(brushInstance.transform.position);
            pos.x -= (int)(brushSize/2);
            pos.y -= (int)(brushSize/2);
            float[] heightMap = WorldSupervisor.instance.sectorKeeper.GetHeights(pos.x, pos.y, (int)brushSize,  (int)brushSize);
            Color[] newColors = new Color[heightMap.Length];
            GoInCircles(ref heightMap, ref newColors, increment);

            // Apply the changes to the runtimeHeightmapTexture
            WorldSupervisor.instance.sectorKeeper.runtimeHeightMapTexture.SetPixels(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y), Mathf.FloorToInt(brushSize),Mathf.FloorToInt(brushSize), newColors);
            WorldSupervisor.instance.sectorKeeper.runtimeHeightMapTexture.Apply();

            UpdateChunk(WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[chunkIndex]);
        }

        /// <summary>
        /// Same block layout and write-back as SetOnHeightMap, but the cells inside the circle are
        /// set to flattenHeight instead of being offset.
        /// </summary>
        private void SetFlatOnHeightMap()
        {
            
            WorldSupervisor.instance.sectorKeeper.SetMapDirty();
            int sizeOfChunk = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
            int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
            var chunkIndex = ChunkIndex.GetFromPosition(brushInstance.transform.position, sizeOfChunk);

            var pos = WorldSupervisor.instance.GetDataPosition(brushInstance.transform.position);
            pos.x -= (int)(brushSize/2);
            pos.y -= (int)(brushSize/2);
            float[] heightMap = WorldSupervisor.instance.sectorKeeper.GetHeights(pos.x, pos.y, (int)brushSize,  (int)brushSize);
            Color[] newColors = new Color[heightMap.Length];
            FlattenInCircles(ref heightMap, ref newColors, flattenHeight);

            // Apply the changes to the runtimeHeightmapTexture
            WorldSupervisor.instance.sectorKeeper.runtimeHeightMapTexture.SetPixels(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y), Mathf.FloorToInt(brushSize),Mathf.FloorToInt(brushSize), newColors);
            WorldSupervisor.instance.sectorKeeper.runtimeHeightMapTexture.Apply();

            UpdateChunk(WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[chunkIndex]);
        }

        private void UpdateChunk(Chunk chunk)
        {
            // The edited chunk is rebuilt at LOD 0, and each chunk in its neighboursGrid is
            // rebuilt at its currentLodNumber.
            chunk.CreateChunk(0, true);
            foreach (var i in chunk.index.neighboursGrid)
            {
                var chunkAtIndex = WorldSupervisor.instance.chunkCreator.TryToGetChunk(i);
                chunkAtIndex.CreateChunk(chunkAtIndex.currentLodNumber, true);
            }
        }

        /// <summary>
        /// The center comes from the 2D coordinates of the first and last index. For brushSize 10
        /// these are (0,0) and (9,9), which gives a center of (4.5,4.5). Each cell then gets the
        /// increment scaled by its falloff and is converted to a color for the texture.
        /// </summary>
        void GoInCircles(ref float[] heights, ref Color[] colors, float increment)
        {
            var maxIndex = heights.Length - 1;
            var minIndex = 0;
            var indexMin = indexToVector(ref minIndex, Mathf.FloorToInt(brushSize));
            var indexMax = indexToVector(ref maxIndex, Mathf.FloorToInt(brushSize));
            var center = new Vector2((indexMin.x+indexMax.x)/2, (indexMin.y+indexMax.y)/2);
            for (int i = 0; i < heights.Length; i++)
            {
                var dist = GetDistanceToCenter(ref i, ref center, Mathf.FloorToInt(brushSize));
                heights[i] += increment*GetMultiplier(ref dist);
                colors[i] = SectorDrawer.HeightToColor(heights[i]);
            }
        }
        
        /// <summary>
        /// Cells outside radius brushSize/2 keep their height, but every cell is still converted to
        /// a color, because the whole block is written back to the texture.
        /// </summary>
        void FlattenInCircles(ref float[] heights, ref Color[] colors, float height)
        {
            var maxIndex = heights.Length - 1;
            var minIndex = 0;
            var indexMin = indexToVector(ref minIndex, Mathf.FloorToInt(brushSize));
            var indexMax = indexToVector(ref maxIndex, Mathf.FloorToInt(brushSize));
            var center = new Vector2((indexMin.x+indexMax.x)/2, (indexMin.y+indexMax.y)/2);
            for (int i = 0; i < heights.Length; i++)
            {
                var dist = GetDistanceToCenter(ref i, ref center, Mathf.FloorToInt(brushSize));
               
                if (dist <= brushSize/2)
                {
                    heights[i] = height;
                }
                colors[i] = SectorDrawer.HeightToColor(heights[i]);
            }
        }

        /// <summary>
        /// Row-major layout: with a size of 10, index 23 maps to (3,2). The index passed by ref is
        /// only read.
        /// </summary>
        Vector2 indexToVector(ref int index, int arraySize)
        {
            var x = index % arraySize;
            var y = index / arraySize;
            return new Vector2(x,y);
        }

        float GetDistanceToCenter(ref int index, ref Vector2 center, int arraySize)
        {
            var index2D = indexToVector(ref index, arraySize);
            float distance = Mathf.Abs(Vector2.Distance(index2D, center));
            return distance;
        }

        /// <summary>
        /// Returns full strength inside brushSize/4 and zero beyond brushSize/2, falling linearly
        /// in between. For brushSize 10, a distance of 2 gives 1 and a distance of 3.75 gives 1
        /// minus 1.25/2.5, which is 0.5. A distance of 6 gives 0.
        /// </summary>
        float GetMultiplier(ref float dist)
        {
            if (dist < brushSize/4)
            {
                return 1;
            }
            if (dist > brushSize/2)
            {
                return 0;
            }
            return Mathf.Abs(1-(((dist - brushSize/4) * 1)/((brushSize/2)-(brushSize/4))));
        }
    }
}
