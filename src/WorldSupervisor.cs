// The world being played in the Gameplay scene. Its save folder is the data folder until a world
// sets its own.
// It starts a world from a sector asset: the sector keeper holding the island's heights and biomes,
// the chunk data provider, the structure and mob providers, the chunk creator streaming terrain
// around the player, the water, the biome checker; then it puts the player at the start.
// The world's settings come from the current world of the WorldManager, or from worldConfig when
// none is registered.
using Common.Managers;
using UnityEngine;
using WorldGenerator;

public class WorldSupervisor : MonoBehaviour
{
    private static string worldDirectory;

    public static string directory
    {
        get
        {
            return worldDirectory ?? Application.persistentDataPath;
        }
        set
        {
            worldDirectory = value;
        }
    }

    private static WorldSupervisor _instance;
    public static WorldSupervisor instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<WorldSupervisor>();
            }
            return _instance;
        }
    }

    // the world started with no WorldManager registered
    public WorldCreatorConfig worldConfig;
    public SectorAsset sectorAsset;

    public ChunkDataProvider chunkDataProvider;
    public MeshCreator meshCreator;
    public ChunkCreator chunkCreator;
    public WaterSolution waterSolution;
    public BiomMaterials biomMaterials;
    public BiomChecker biomChecker;
    public SunSupervisor sunSupervisor;
    public StructureSupervisor structureSupervisor;
    public MobsSupervisor mobSupervisor;
    public PlayerController playerController;

    // structures: a grid of cells per chunk, each holding a structure by these chances
    public int structuresGridResolution = 4;
    public ProbabilityByType structuresProbability;
    // mobs per chunk
    public int mobsMin = 0;
    public int mobsMax = 2;

    // recolour every structure by its biome, even those that keep their own colours
    public bool forceAssetsRecolor;

    [System.NonSerialized]
    public SectorKeeper sectorKeeper;
    [System.NonSerialized]
    public string worldName;

    private WorldCreatorConfig currentConfig;
    private Vector3 startPosition;

    void Awake()
    {
        _instance = this;
    }

    public void SetBiomMaterialsConfig(BiomMaterialsConfig config)
    {
        biomMaterials.SetConfig(config);
    }

    public void InitializeWorldCreation()
    {
        InitializeWorldCreation(sectorAsset);
    }

    public void InitializeWorldCreation(SectorAsset sector)
    {
        InitializeWorldCreation(sector, ChooseWorldConfig().playerStartingPosition);
    }

    public void InitializeWorldCreation(SectorAsset sector, Vector3 startingPosition, WorldCreatorConfig config = null)
    {
        currentConfig = config ?? ChooseWorldConfig();
        worldName = currentConfig.worldName;
        // the world's own store, read before the managers use it
        directory = System.IO.Path.Combine(Application.persistentDataPath, worldName);
        WorldPlayerPrefs.get.Clear();
        WorldPlayerPrefs.get.Load();
        startPosition = startingPosition;

        sectorKeeper = new SectorKeeper(sector, currentConfig);
        chunkDataProvider.Init(new SectorDataInitialization(currentConfig.dataSize, sectorKeeper));

        structureSupervisor.Init();
        GridRandomStructureProvider structureProvider = new GridRandomStructureProvider();
        structureProvider.resoulution = structuresGridResolution;
        structureProvider.probability = structuresProbability;
        structureProvider.Init(new StructureDataKeeper(), structureSupervisor);

        Mobs.RandomMobData mobProvider = new Mobs.RandomMobData();
        mobProvider.randMin = mobsMin;
        mobProvider.randMax = mobsMax;
        mobProvider.Init(new Mobs.MobDataKeeper(), mobSupervisor);

        ChunkInitDTO dto = chunkCreator.Init(chunkDataProvider, structureProvider, structureSupervisor, biomMaterials,
            sectorKeeper, currentConfig, mobProvider, mobSupervisor);
        waterSolution.Init(meshCreator, dto);

        GameObject player = GetPlayerObject();
        player.transform.position = startingPosition;
        chunkCreator.followedObject = player;

        biomChecker.Init(sectorKeeper);
        biomChecker.SetFollower(player.transform);
        chunkCreator.StartSpawning();
    }

    private WorldCreatorConfig ChooseWorldConfig()
    {
        if (Manager.Contains<WorldManager>())
        {
            return Manager.Get<WorldManager>().currentWorld.world;
        }
        return worldConfig;
    }

    public WorldCreatorConfig GetWorldConfig()
    {
        return currentConfig != null ? currentConfig : ChooseWorldConfig();
    }

    public PlayerController GetPlayerScript()
    {
        return playerController;
    }

    public GameObject GetPlayerObject()
    {
        return playerController.playerObject;
    }

    public Vector3 GetPlayerPosition()
    {
        return GetPlayerObject().transform.position;
    }

    // Positions in map pixels from the world's centre.
    public Vector3 GetPlayerPositionNormalized()
    {
        return GetPlayerPosition() / GetDataSizeDiffrence();
    }

    public Vector3 GetStartPositionNormalized()
    {
        return startPosition / GetDataSizeDiffrence();
    }

    public TeleportInfo GetTeleportationToBase()
    {
        return new TeleportInfo(startPosition, 0f);
    }

    // The texel of the sector's maps under a world position.
    public Vector2i GetDataPosition(Vector3 position)
    {
        WorldCreatorConfig config = GetWorldConfig();
        float step = GetDataSizeDiffrence();
        int half = config.sizeOfTexture / 2;
        return new Vector2i(
            Mathf.RoundToInt(half - (position.x - config.sizeOfChunk / 2f) / step),
            Mathf.RoundToInt(half + (position.z + config.sizeOfChunk / 2f) / step));
    }

    // The player's place in map pixels from the world's centre, x along world x.
    public static Vector2i GetPlayerGridPosition()
    {
        Vector3 position = instance.GetPlayerPositionNormalized();
        return Vector2i.RoundVec2(new Vector2(position.x, position.z));
    }

    // World units between two neighbouring height samples (texels).
    public static float GetDataSizeDiffrence()
    {
        WorldCreatorConfig config = instance.GetWorldConfig();
        return (float)config.sizeOfChunk / (config.dataSize - 1);
    }

    public bool ForceAssetsRecolor()
    {
        return forceAssetsRecolor;
    }
}
