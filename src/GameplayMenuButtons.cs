/*
 * Opens the gameplay screens by pushing states onto the state machine manager; the map state also
 * receives the ocean biome colour and the first biome texture. GoToTestWorld is a developer
 * toggle. Outside the world named "testWorld" it loads that world through an empty scene. Inside
 * it, it lays out every known structure and mob in rows at a fixed spot so they can be inspected,
 * marking each structure's region with a debug sphere.
 */
using System.Collections.Generic;
using Common;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;

//a connector for UI gameplay buttons
public class GameplayMenuButtons
{
    public void OpenBagState()
    {
        Manager.Get<StateMachineManager>().PushState<BagState>();
    }

    public void OpenPauseState()
    {
        Manager.Get<StateMachineManager>().PushState<PauseState>();
    }

    public void OpenMapState(){
        // The map is given the ocean biome colour and the biome texture at index 0.
        MapStartState startParameter = new MapStartState(WorldSupervisor.instance.biomMaterials.GetBiomColor(WorldGenerator.PixelColorsProvider.PixelType.OCEAN), WorldSupervisor.instance.sectorKeeper.GetBiomTexture(0));
        Manager.Get<StateMachineManager>().PushState<MapState>(startParameter);
    }

    public void OpenBuildState(){

        Manager.Get<StateMachineManager>().PushState<BuildingState>();
    }
    public void OpenManageState()
    {
        Manager.Get<StateMachineManager>().PushState<ManagedState>();
    }

    public void OpenCatalogState(){
        Manager.Get<StateMachineManager>().PushState<CatalogState>();
    }

    public void GoToTestWorld()
    {
        // A first call switches worlds; once the world is named "testWorld", a second call spawns
        // the test objects instead.
        if(WorldSupervisor.instance.worldName != "testWorld")
        {
        	ChangeWorld();
        }
        else
        {
        	SpawnTestObjects();
        }
    }

    //TEST AREA////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////////////////////////////////////////
    private void SpawnTestObjects()
    {
        // Origin only supplies the x to which each new row returns.
        Vector3 origin = new Vector3(960f, 40f, 700f);
        Vector3 position = new Vector3(960f, 40f, 700f);

        int counter = 0;
        foreach (StructureInfo s in WorldSupervisor.instance.structureSupervisor.possibleStructures)
        {
            bool isBuildSite = s.structName.ToUpper().Contains("BUILD");
            // Build sites step 20 units along negative x and other structures 5, so build sites
            // get wider spacing.
            position = position.Add(new Vector3(isBuildSite ? -20f : -5f, 0f, 0f));

            // Counter 0 triggers this at once: the first structure moves to x 955, then to (960,
            // 40, 710). Every tenth structure starts a new row 10 units further along z.
            if (counter % 10 == 0)
            {
                position = position.Add(new Vector3(0f, 0f, 10f));
                position.x = origin.x;
            }
            counter++;

            var data = CreateStructureData(s, position);
            Menu.FurniturePlacingModule.AddToChunk(s, GetRegionFromObject(position, Vector3.one), position, new List<StructureInstanceData>() { data });
        }

        // Mobs go in one row 15 units beyond the last structure row, 2 units apart in x.
        position = position.Add(new Vector3(0f, 0f, 15f));

        foreach (Mobs.MobInfo m in WorldSupervisor.instance.mobSupervisor.mobList.possibleMobs)
        {
            Mobs.Mob mob = WorldSupervisor.instance.mobSupervisor.GetMobToPlace(m.mobName);
            // Mobs are initialised with zeroed placement data and the chunk of the spawn point,
            // then moved to it directly.
            mob.Init(new Mobs.MobInstanceData(m.mobName, Vector2.zero, Vector3.zero, 0, WorldGenerator.PixelColorsProvider.PixelType.BARE), 0, ChunkIndex.GetFromPosition(position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk));
            // Behaviour updates are turned off so the mobs do not run their behaviour.
            mob.shouldUpdateBehavior = false;

            mob.transform.position = position;
            position = position.Add(new Vector3(2f, 0f, 0f));
        }
    }

    private void ChangeWorld()
    {
        // A wait state covers the two scene loads that follow.
        Manager.Get<StateMachineManager>().SetState<WaitState>(new WaitState.WaitStartParameter(true, Color.red, 10f));
        // The empty scene loads first. Its callback loads the test sector and config from
        // Resources and passes both first textures to TextureScale.Point with 1024 by 1024. It
        // then loads Gameplay and starts initialization there.
        GoToScene.ChangeScene("Empty", LoadSceneMode.Single, true, () =>
        {
            WorldGenerator.SectorAsset sectorData = Resources.Load<WorldGenerator.SectorAsset>("Data/RealTestWorld/realTestWorld");
            WorldCreatorConfig worldconfig = Resources.Load<WorldCreatorConfig>("Data/RealTestWorld/TestWorldConfig");
            TextureScale.Point(sectorData.biomesTextures[0], 1024, 1024);
            TextureScale.Point(sectorData.heightmaps[0], 1024, 1024);
            GoToScene.ChangeScene("Gameplay", LoadSceneMode.Single, true, () =>
            {
                // The name "testWorld" matches the check in GoToTestWorld, so the next call spawns
                // objects instead of reloading.
                InitializationStateStartParam startParam = new InitializationStateStartParam(worldconfig, sectorData, "testWorld", new Vector3(1040, 42, 753));
                Manager.Get<StateMachineManager>().SetState<InitializationState>(startParam);
            });
        });
    }

    private StructureInstanceData CreateStructureData(StructureInfo info, Vector3 position)
    {
        // The world position becomes a chunk index and then a grid coordinate inside that chunk;
        // the data has zero rotation, unit scale and the biome found at the position.
        ChunkIndex index = ChunkIndex.GetFromPosition(position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
        Vector2 pos = index.RealPositionToGrid(position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk, WorldSupervisor.instance.GetWorldConfig().dataSize);
        StructureInstanceData structureInstanceData = new StructureInstanceData(info.structName, pos, Vector3.zero, 0f, BiomChecker.WorldPositionToBiom(position), Vector3.one);
        return structureInstanceData;
    }

    private AffectedRegion GetRegionFromObject(Vector3 position, Vector3 scale)
    {
        int chunkSize=WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
        int dataSize=WorldSupervisor.instance.GetWorldConfig().dataSize;
        ChunkIndex index = ChunkIndex.GetFromPosition(position, chunkSize);
        float scaleX = scale.x;
        float scaleZ = scale.z;
        // The region is square, with a side equal to the larger of the x and z scales; Vector3.one
        // gives a 1 by 1 region.
        Vector2 size = new Vector2(Mathf.Max(scaleX, scaleZ), Mathf.Max(scaleX, scaleZ));
        // Just below the object's bottom: for y 40 and scale 1, that is 40 - 0.5 - 0.01 = 39.49.
        float posY = position.y - scale.y * 0.5f - 0.01f;
        // The grid position of the lower corner, shifted back by one cell on both axes.
        Vector2 pos = index.RealPositionToGrid(position - scale * 0.5f, chunkSize, dataSize) - Vector2.one;
        AffectedRegion affectedRegion = new AffectedRegion(null, new Rect(pos, size))
        {
           posY = posY
        };

        // The rect's x and y map to world x and z for the debug sphere.
        Vector3 testSpherePos = new Vector3(affectedRegion.region.center.x, posY, affectedRegion.region.center.y);
        MonoBehaviourSingleton<DebugSphereDrawer>.get.debugSpheres.Add(new DebugSphere(testSpherePos));
        return affectedRegion;
    }
    //////////////////////////////////////////////////////////////////////////////////////////////////////////
}
