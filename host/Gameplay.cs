// The "Gameplay" scene: the world supervisor with its parts (chunk data, chunk creator and mesh
// creator, water, biome materials, sun, structures, mobs), the sun, the player and the layers.
using Common.Managers;
using Mobs;
using UnityEngine;

namespace Host
{
    public static class Gameplay
    {
        // The project's layers, as its Tags and Layers settings held them ("Water" is Unity's own 4;
        // "World" is the title's carousel layer).
        public const int TerrainLayer = 8;
        public const int StructureLayer = 10;
        public const int InteractableLayer = 11;
        public const int MapLayer = 12;
        public const int ModelPreviewLayer = 13;

        public static void Build()
        {
            Layers();
            WorldSupervisor supervisor = World();
            PlayerController player = PlayerRig.Build();
            supervisor.playerController = player;
            supervisor.biomChecker = player.gameObject.AddComponent<BiomChecker>();
            new GameObject("WorldStarter", typeof(WorldStarter));
            Minigames.Build();
        }

        public static void Layers()
        {
            EngineHost.SetLayerName(TerrainLayer, LayerConst.TERRAIN_LAYER);
            EngineHost.SetLayerName(StructureLayer, LayerConst.STRUCTURE_LAYER);
            EngineHost.SetLayerName(InteractableLayer, LayerConst.INTERACTABLE_LAYER);
            EngineHost.SetLayerName(MapLayer, LayerConst.MAP_LAYER);
            EngineHost.SetLayerName(ModelPreviewLayer, LayerConst.PREVIEW_LAYER);
            EngineHost.SetLayerName(TitleFlow.WorldLayer, "World");
        }

        // The world object; its serialized world is the first one, used when no WorldManager chooses.
        static WorldSupervisor World()
        {
            GameObject world = new GameObject("World", typeof(WorldSupervisor), typeof(SectorDataProvider), typeof(MeshCreator),
                typeof(ChunkCreator), typeof(WaterSolution), typeof(BiomMaterials), typeof(SunSupervisor),
                typeof(StructureSupervisor), typeof(MobsSupervisor));
            WorldSupervisor supervisor = world.GetComponent<WorldSupervisor>();
            supervisor.worldConfig = Worlds.Config(0);
            supervisor.sectorAsset = Worlds.Sector(0);
            supervisor.chunkDataProvider = world.GetComponent<SectorDataProvider>();
            supervisor.meshCreator = world.GetComponent<MeshCreator>();
            supervisor.chunkCreator = world.GetComponent<ChunkCreator>();
            supervisor.waterSolution = world.GetComponent<WaterSolution>();
            supervisor.biomMaterials = world.GetComponent<BiomMaterials>();
            supervisor.sunSupervisor = world.GetComponent<SunSupervisor>();
            supervisor.structureSupervisor = world.GetComponent<StructureSupervisor>();
            supervisor.mobSupervisor = world.GetComponent<MobsSupervisor>();
            supervisor.structuresGridResolution = 4;
            supervisor.structuresProbability = StructureAssets.Probability();
            supervisor.mobsMin = 0;
            supervisor.mobsMax = 2;

            ChunkCreator chunks = supervisor.chunkCreator;
            chunks.polePrefab = EngineHost.NewPrefab("FencePole", typeof(MeshFilter), typeof(MeshRenderer));
            chunks.ropePrefab = EngineHost.NewPrefab("FenceRope", typeof(LineRenderer));
            chunks.ropePrefab.GetComponent<LineRenderer>().positionCount = 2;
            chunks.numberOfPolesPerChunkBorder = 3;
            chunks.mainChunkMaterial = new Material(Shader.Find("Standard")) { name = "terrain" };

            WaterSolution water = supervisor.waterSolution;
            water.resolution = 2;
            water.waterMaterial = new Material(Shader.Find("Standard")) { name = "water", color = new Color(0.2f, 0.5f, 0.8f, 0.8f) };

            supervisor.biomMaterials.biomMaterialsConfig = Worlds.Materials(0);

            // The lists issues of structures and mobs fill.
            GameObject structureList = new GameObject("StructureList", typeof(BaseStructureList));
            structureList.transform.SetParent(world.transform, false);
            structureList.GetComponent<BaseStructureList>().items = StructureAssets.All();
            structureList.GetComponent<BaseStructureList>().items.AddRange(Placeables.StructureList());
            supervisor.structureSupervisor.listHolder = structureList.GetComponent<BaseStructureList>();
            supervisor.mobSupervisor.mobList = MobAssets.List();

            SunSupervisor sun = supervisor.sunSupervisor;
            sun.sun = Sun();
            sun.axis = new Vector3(1f, 0f, 0f);
            sun.wind = new Vector4(1f, 0f, 0.5f, 0.5f);
            sun.timeMul = 1f;
            sun.minimalStep = 0.01f;
            return supervisor;
        }

        // The sun the supervisor turns; its glow, the world's light material on a disc far along its beam.
        static GameObject Sun()
        {
            GameObject sun = new GameObject("Sun", typeof(LightSpawner));
            LightSpawner glow = sun.GetComponent<LightSpawner>();
            glow.lightPrefab = EngineHost.NewPrefab("SunGlow", typeof(MeshFilter), typeof(MeshRenderer));
            glow.lightLocalPosition = new Vector3(0f, 0f, -500f);
            return sun;
        }

        // Starts the scene's own world when the scene is played without the title flow: there is no
        // state machine to run InitializationState, so this does what it does with no WorldManager.
        class WorldStarter : MonoBehaviour
        {
            void Start()
            {
                if (Manager.Contains<StateMachineManager>())
                {
                    return;
                }
                WorldSupervisor.instance.SetBiomMaterialsConfig(WorldSupervisor.instance.biomMaterials.biomMaterialsConfig);
                WorldSupervisor.instance.InitializeWorldCreation();
            }
        }
    }
}
