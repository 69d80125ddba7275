// The world of the Gameplay scene: chunks streamed around the player from the world's island,
// heights from its height map, the sun's cycle, the biome under the player, islands from seeds.
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Host;
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using WorldGenerator;
using Xunit;

public class WorldTests
{
    // The Gameplay scene loaded beside the title and the world started through InitializationState,
    // as the title's play does.
    static WorldSupervisor StartWorld(int worldIndex = 0, System.Action beforeLoad = null)
    {
        StateMachineManager states = Game.Start();
        Manager.Get<WorldManager>().SelectWorld(worldIndex);
        beforeLoad?.Invoke();
        SceneManager.LoadScene("Gameplay", LoadSceneMode.Additive);
        EngineHost.Run(0.1f);
        states.SetState<InitializationState>();
        EngineHost.Run(1f);
        Game.ClosePages();
        Settle(WorldSupervisor.instance);
        return WorldSupervisor.instance;
    }

    // Chunk meshes are built on pool threads while frames run faster than real time: frames go on
    // until every spawned chunk has its mesh.
    static void Settle(WorldSupervisor world)
    {
        System.Threading.ThreadPool.SetMinThreads(8, 8);
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (world.chunkCreator.chunkIndexToChunk.Values.Any(chunk => chunk.GetComponent<MeshFilter>().mesh == null) && clock.ElapsedMilliseconds < 10000)
        {
            System.Threading.Thread.Sleep(1);
            EngineHost.Frame();
        }
        EngineHost.Run(0.1f);
    }

    static ChunkIndex IndexOf(WorldSupervisor world, Vector3 position)
    {
        return ChunkIndex.GetFromPosition(position, world.GetWorldConfig().sizeOfChunk);
    }

    // From the title: play, a tap on the carousel's first world, the intro skipped.
    [Fact]
    public void PickingAWorldBuildsChunksAroundThePlayerWithTheIslandsHeightsAndBiome()
    {
        StateMachineManager states = Game.Start();
        Game.Run("click Play");
        Game.Run("wait 1");
        Game.Run("tap 400 300");
        Game.Run("wait 1");
        Game.Run("click introSkip");
        Game.Run("wait 1");
        WorldSupervisor world = WorldSupervisor.instance;
        Settle(world);
        List<BiomChecker.BiomChangedArgs> changes = new List<BiomChecker.BiomChangedArgs>();
        world.biomChecker.BiomChanged += (sender, args) => changes.Add(args);

        Game.ClosePages();

        Assert.IsType<GameplayState>(states.currentState);
        Assert.Equal("Green Island", world.worldName);
        Vector3 start = Worlds.Config(0).playerStartingPosition;
        Assert.Equal(start.x, world.GetPlayerPosition().x, 3);
        Assert.Contains(IndexOf(world, start), world.chunkCreator.spawnedChunks.Keys);
        Assert.Equal(21, world.chunkCreator.spawnedChunks.Count);
        Assert.Contains("chunk_0_0_0 at (0.0, 0.0, 0.0)", Game.Run("find chunk_"));

        // The ground under points around the start is the height map's value there, times scaleY.
        for (int x = -8; x <= 8; x += 4)
        {
            for (int z = -8; z <= 8; z += 4)
            {
                Vector3 point = start + new Vector3(x, 0f, z);
                RaycastHit hit;
                Assert.True(Physics.Raycast(point.WithY(200f), Vector3.down, out hit, 400f, LayerConst.GetTerrainLayerMask()), point + " " + Game.Run("find chunk_"));
                float height = world.sectorKeeper.GetHeightReal(world.GetDataPosition(point));
                Assert.Equal(height, hit.point.y, 2);
                Assert.InRange(height, 1f, 60f);
            }
        }

        // The biome under the player is a land biome of the island; the checker reports the ocean
        // when the player goes out to sea, and the land's biome again back at the start.
        PixelColorsProvider.PixelType under = BiomChecker.WorldPositionToBiom(world.GetPlayerPosition());
        Assert.DoesNotContain(under, new[] { PixelColorsProvider.PixelType.OCEAN, PixelColorsProvider.PixelType.LAKE, PixelColorsProvider.PixelType.NOT_PROGRAMED });
        Transform player = world.GetPlayerObject().transform;
        player.position = new Vector3(-600f, 5f, 0f);
        EngineHost.Frame();
        player.position = start;
        EngineHost.Frame();
        Assert.Equal(new[] { PixelColorsProvider.PixelType.OCEAN, under }, changes.Select(change => change.currentBiom));
    }

    [Fact]
    public void MovingTheFollowedObjectFarBuildsChunksThereAndDropsTheFarOnes()
    {
        WorldSupervisor world = StartWorld();
        ChunkCreator chunks = world.chunkCreator;
        GameObject followed = chunks.followedObject;
        Vector3 far = new Vector3(192f, 80f, 0f);
        followed.transform.position = far;
        // New chunks whose structures flatten the ground are built again at their own detail, with no error.
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter stderr = System.Console.Error;
        System.Console.SetError(log);

        EngineHost.Run(1.5f);
        followed.transform.position = far;
        Settle(world);
        System.Console.SetError(stderr);
        Assert.DoesNotContain("[Exception]", log.ToString());

        ChunkIndex there = IndexOf(world, far);
        Assert.Contains(there, chunks.spawnedChunks.Keys);
        Assert.DoesNotContain(new ChunkIndex(0, 0, 0), chunks.spawnedChunks.Keys);
        Assert.All(chunks.spawnedChunks.Keys, index =>
            Assert.True(Vector2.Distance(new Vector2(index.x, index.z), new Vector2(there.x, there.z)) <= world.GetWorldConfig().spawningRange + 1.1f));
        Assert.DoesNotContain("chunk_0_0_0 ", Game.Run("find chunk_"));
    }

    // Off the island the chunks lie on the ocean floor under the water, in the ocean's colour.
    [Fact]
    public void ChunksBeyondTheIslandAreOceanFloorUnderWater()
    {
        WorldSupervisor world = StartWorld();
        GameObject followed = world.chunkCreator.followedObject;
        Vector3 sea = new Vector3(-600f, 10f, 0f);
        followed.transform.position = sea;
        EngineHost.Run(1.5f);
        followed.transform.position = sea;
        Settle(world);

        Chunk chunk = world.chunkCreator.TryToGetChunk(IndexOf(world, sea));
        Assert.True(chunk != null, followed.transform.position + Game.Run("find chunk_"));
        Assert.True(chunk.containsWater);
        Assert.All(chunk.GetComponent<MeshFilter>().mesh.vertices, v => Assert.True(v.y < world.GetWorldConfig().oceanHeight));
        Assert.Equal(PixelColorsProvider.PixelType.OCEAN, BiomChecker.WorldPositionToBiom(sea));
    }

    // A chunk at a lower detail level takes every second (fourth ...) texel of its own span of the
    // height map: its land vertices lie on those texels' heights. Two chunks away from the start, the
    // chunks left behind are at level 2.
    [Fact]
    public void LowerDetailChunksTakeTheHeightsOfTheirOwnPlace()
    {
        WorldSupervisor world = StartWorld();
        GameObject followed = world.chunkCreator.followedObject;
        Vector3 away = followed.transform.position + new Vector3(64f, 0f, 64f);
        followed.transform.position = away;
        EngineHost.Run(1.5f);
        followed.transform.position = away;
        Settle(world);
        foreach (int lod in new[] { 1, 2 })
        {
            Chunk chunk = world.chunkCreator.chunkIndexToChunk.Values.First(c => c.currentLodNumber == lod
                && c.GetComponent<MeshFilter>().mesh.vertices.Count(v => BiomChecker.WorldPositionToBiom(c.transform.position + v) != PixelColorsProvider.PixelType.OCEAN) > 3);
            Assert.All(chunk.GetComponent<MeshFilter>().mesh.vertices.Select(v => chunk.transform.position + v).Where(p => BiomChecker.WorldPositionToBiom(p) != PixelColorsProvider.PixelType.OCEAN),
                p => Assert.Equal(world.sectorKeeper.GetHeightReal(world.GetDataPosition(p)), p.y, 2));
        }
    }

    // A detail level asked while the mesh of the level before still waits for the chunk's Update:
    // the chunk shows the mesh of the level it is at, never the one it left, and no error follows.
    [Fact]
    public void AChunkShowsTheMeshOfTheDetailLevelItIsAt()
    {
        WorldSupervisor world = StartWorld();
        Chunk chunk = world.chunkCreator.TryToGetChunk(IndexOf(world, world.GetPlayerPosition()));
        Assert.Equal(0, chunk.currentLodNumber);
        int fine = chunk.GetComponent<MeshFilter>().mesh.vertexCount;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter stderr = System.Console.Error;
        System.Console.SetError(log);

        // The coarse mesh is built on a pool thread; it is ready before the next frame.
        long done = System.Threading.ThreadPool.CompletedWorkItemCount;
        chunk.ChangeLod(4, false);
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (System.Threading.ThreadPool.CompletedWorkItemCount == done && clock.ElapsedMilliseconds < 5000)
        {
            System.Threading.Thread.Sleep(1);
        }
        chunk.ChangeLod(0, false);
        chunk.SendMessage("Update");
        Assert.Equal(fine, chunk.GetComponent<MeshFilter>().mesh.vertexCount);

        Settle(world);
        System.Console.SetError(stderr);
        Assert.Equal(fine, chunk.GetComponent<MeshFilter>().mesh.vertexCount);
        Assert.DoesNotContain("[Exception]", log.ToString());
    }

    [Fact]
    public void EachWorldGetsTheIslandOfItsSeed()
    {
        WorldSupervisor world = StartWorld(1);

        Assert.Equal("Sunny Atoll", world.worldName);
        Assert.Same(Worlds.Sector(1), world.sectorKeeper.GetCurrentSector());
        Assert.Equal(world.GetWorldConfig().sizeOfTexture, world.sectorKeeper.GetCurrentSector().width);
        Assert.NotEqual(Worlds.Sector(0).heightmaps[0].GetPixels(), Worlds.Sector(1).heightmaps[0].GetPixels());

        // The same seed gives the same island again.
        SectorAsset again = Islands.Make(Worlds.Seed(1), Worlds.IslandSize, Worlds.IslandPoints);
        Assert.Equal(Worlds.Sector(1).heightmaps[0].GetPixels(), again.heightmaps[0].GetPixels());
        Assert.Equal(Worlds.Sector(1).biomesTextures[0].GetPixels(), again.biomesTextures[0].GetPixels());
        Assert.Equal(Worlds.Sector(1).sector.polygons.Select(p => p.biomeID), again.sector.polygons.Select(p => p.biomeID));
    }

    // The world started with the cycle kept at the given point, then a ten-second day.
    static SunSupervisor SunFrom(float point)
    {
        SunSupervisor sun = StartWorld(0, () => PlayerPrefs.SetFloat("sun.currentCuclePoint", point)).sunSupervisor;
        Assert.InRange(sun.currentCyclePoint, point, point + 0.01f);
        Manager.Get<ModelManager>().daySettings.cycleLength = 10f;
        return sun;
    }

    // The cycle goes on from the point kept in PlayerPrefs, twice as fast at night, and keeps its
    // point there as the sun turns.
    [Fact]
    public void TheSunTurnsFromTheKeptCyclePointFasterAtNight()
    {
        SunSupervisor sun = SunFrom(0.4f);
        float dayStart = sun.currentCyclePoint;

        EngineHost.Run(0.5f);
        float day = sun.currentCyclePoint - dayStart;
        Assert.Equal(0.05f, day, 2);
        Assert.Equal(sun.currentCyclePoint, PlayerPrefs.GetFloat("sun.currentCuclePoint"), 1);
        Quaternion expected = Quaternion.AngleAxis(Mathf.LerpAngle(0f, 180f, PlayerPrefs.GetFloat("sun.currentCuclePoint") * 2f), sun.axis);
        Assert.True(Quaternion.Angle(expected, sun.sun.transform.rotation) < 0.1f);

        EngineHost.Run(0.5f);
        float nightStart = sun.currentCyclePoint;
        Assert.True(nightStart > 0.5f);
        EngineHost.Run(0.5f);
        Assert.Equal(2f * day, sun.currentCyclePoint - nightStart, 2);
    }

    // Past the end of the night the cycle starts again from the morning.
    [Fact]
    public void TheCycleStartsAgainAfterTheNight()
    {
        SunSupervisor sun = SunFrom(0.98f);
        EngineHost.Run(0.5f);
        Assert.InRange(sun.currentCyclePoint, 0.02f, 0.06f);
    }
}
