// World structures: spawned per chunk by biome from the Gameplay scene's structure list, the same
// for the same world, flattening the ground under buildings, and player-placed ones saved per chunk.
using System;
using System.IO;
using System.Linq;
using Common.Managers;
using Common.Utils;
using UnityEngine;
using WorldGenerator;
using Xunit;

public class StructureTests
{
    static BasicStructure[] Placed()
    {
        return UnityEngine.Object.FindObjectsOfType<BasicStructure>().Where(s => s.runtimeData != null).ToArray();
    }

    [Fact]
    public void ChunksGetTreesAndRocksOnLandOnlyAndRegisterTheirResources()
    {
        Game.Play();
        Assert.Contains("Tree(Clone) at", Game.Run("find Tree"));
        Assert.Contains("Rock(Clone) at", Game.Run("find Rock"));

        BasicStructure[] placed = Placed();
        Assert.NotEmpty(placed);
        PixelColorsProvider.PixelType[] water = { PixelColorsProvider.PixelType.OCEAN, PixelColorsProvider.PixelType.LAKE, PixelColorsProvider.PixelType.RIVER };
        Assert.All(placed, s => Assert.True(!water.Contains(s.runtimeData.biom), s.name + " " + s.runtimeData.biom + " " + s.runtimeData.placePosition + " " + s.transform.position));
        Assert.All(placed, s => Assert.True((s.structureInfo.biomFlags & s.runtimeData.biom) != 0, s.name + " in " + s.runtimeData.biom));

        // Each resource placed is counted in the district it stands in.
        SectorKeeper keeper = WorldSupervisor.instance.sectorKeeper;
        BasicStructure tree = placed.First(s => s.structureInfo.structName == "Tree" && s.gameObject.activeInHierarchy);
        Assert.True(keeper.GetResourceDistric(tree.GetId()) >= 0);
        Assert.Equal(-1, keeper.GetResourceDistric(placed.First(s => !s.structureInfo.isResource).GetId()));
    }

    [Fact]
    public void TheSameWorldGivesTheSameStructures()
    {
        Game.Play();
        string first = Game.Run("find Tree") + Game.Run("find Rock");
        Game.Play();
        Assert.Equal(first, Game.Run("find Tree") + Game.Run("find Rock"));
    }

    // Chunks two or more chunk widths away load at the next detail level, and so do their structures.
    [Fact]
    public void FarChunksAndTheirStructuresSwitchToTheLowerDetail()
    {
        Game.Play();
        BasicStructure far = Placed().First(s => s.gameObject.activeInHierarchy && s.GetComponentInParent<Chunk>().currentLodNumber == 1);
        Assert.EndsWith("_lod1", far.GetComponent<MeshFilter>().mesh.name);
        Assert.Contains(Placed(), s => s.GetComponentInParent<Chunk>().currentLodNumber == 0 && s.GetComponent<MeshFilter>().mesh.name.EndsWith("_lod0"));
    }

    // Huts flatten the ground under them: every hut of the chunks around the start, the first a chunk
    // places as well as those it places frames later.
    [Fact]
    public void AHutFlattensTheGroundUnderIt()
    {
        Game.Play();
        BasicStructure[] huts = Placed().Where(s => s.structureInfo.structName == "Hut" && s.GetComponentInParent<Chunk>().GetComponent<MeshCollider>() != null
            && s.GetComponentInParent<Chunk>().GetComponent<MeshCollider>().enabled).ToArray();
        Assert.NotEmpty(huts);
        Assert.All(huts, hut =>
        {
            Vector3 at = hut.transform.position;
            Assert.All(new[] { new Vector2(1f, 1f), new Vector2(-1f, 1f), new Vector2(1f, -1f), new Vector2(-1f, -1f) }, d =>
            {
                RaycastHit hit;
                Assert.True(Physics.Raycast(new Vector3(at.x + d.x, at.y + 50f, at.z + d.y), Vector3.down, out hit, 100f, LayerConst.GetTerrainLayerMask()));
                Assert.Equal(at.y, hit.point.y, 2);
            });
        });
    }

    // A structure the player placed is written to the chunk's file and comes back after a restart.
    [Fact]
    public void APlacedStructureIsSavedAndComesBackAfterARestart()
    {
        Game.Play();
        WorldSupervisor world = WorldSupervisor.instance;
        Vector3 player = world.GetPlayerScript().playerObject.transform.position;
        ChunkIndex index = ChunkIndex.GetFromPosition(player, world.GetWorldConfig().sizeOfChunk);
        Chunk chunk = world.chunkCreator.chunkIndexToChunk[index];
        StructureInstanceData data = new StructureInstanceData("Bush", new Vector2(3f, 3f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one * 3f, true, "Player");
        chunk.structureGenerator.AddStructure(new AffectedRegion(data, new Rect(3f, 3f, 0f, 0f)), new Bounds(), false, data);
        chunk.structureGenerator.ForcePlaceStructure(data);
        EngineHost.Run(0.5f);
        Vector3 placed = chunk.structureGenerator.structures[data.GetHashCode()].transform.position;

        string saved = Path.Combine(Application.persistentDataPath, "Structures");
        Assert.Single(Directory.GetFiles(saved));

        Game.Start();
        string folder = Path.Combine(Application.persistentDataPath, "Structures");
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(saved))
        {
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(3f);
        BasicStructure back = Placed().Single(s => s.runtimeData.shouldSave);
        Assert.Equal("Bush", back.runtimeData.prefabID);
        Assert.Equal("Player", back.runtimeData.owner);
        Assert.True(Vector3.Distance(placed, back.transform.position) < 0.01f, placed + " " + back.transform.position);
    }

    // The region of a structure that already has its height (one loaded from a save) stands at that
    // height until the region is given another.
    [Fact]
    public void AStructuresRegionTakesTheStructuresHeight()
    {
        StructureInstanceData data = new StructureInstanceData("Hut", new Vector2(3f, 3f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one, true, "Player");
        data.yPosition = 12.5f;
        AffectedRegion region = new AffectedRegion(data, new Rect(2f, 2f, 2f, 2f));
        Assert.Equal(12.5f, region.posY);
        region.posY = 7f;
        Assert.Equal(7f, region.posY);
        Assert.Equal(7f, data.yPosition);
    }

    // A structure set to follow the ground's slope is tilted onto it and turned about its normal by
    // its rotation.
    [Fact]
    public void AStructureAlignedToTheGroundIsTiltedOntoTheSlope()
    {
        Game.Play();
        BasicStructure tree = Placed().First(s => s.structureInfo.structName == "Tree" && s.gameObject.activeInHierarchy);
        tree.structureInfo = UnityEngine.Object.Instantiate(tree.structureInfo);
        tree.structureInfo.terrainEffect = Structures.TerrainEffect.AsPlaneNormal;
        tree.runtimeData.yRot = 30f;
        // Ground rising along x, its triangle wound as a chunk's: the plane's normal points down.
        Vector3 at = tree.transform.position;
        Plane slope = new Plane(at, at + new Vector3(4f, 2f, 0f), at + new Vector3(4f, 2f, 4f));
        tree.Place(ChunkIndex.GetFromPosition(at, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk), at, false, slope, Vector3.one);
        Assert.True(Vector3.Angle(tree.transform.up, -slope.normal) < 0.1f, tree.transform.up + " " + slope.normal);
        Quaternion tilt = Quaternion.FromToRotation(Vector3.up, -slope.normal);
        Assert.True(Vector3.Angle(tree.transform.forward, Quaternion.AngleAxis(30f, -slope.normal) * (tilt * Vector3.forward)) < 0.1f);
    }

    // A part hidden at a level it has no mesh for shows again at a level it has one for.
    [Fact]
    public void APartHiddenForWantOfAMeshShowsAgainAtANearerLevel()
    {
        Game.Start();
        GameObject part = new GameObject("Part", typeof(MeshFilter), typeof(LodMeshChanger));
        LodMeshChanger changer = part.GetComponent<LodMeshChanger>();
        changer.lodMeshes = new[] { new Mesh { name = "lod0" }, new Mesh { name = "lod1" } };
        changer.hideIfNoLod = true;
        changer.ChangeLod(2);
        Assert.False(part.activeSelf);
        changer.ChangeLod(1);
        Assert.True(part.activeSelf);
        Assert.StartsWith("lod1", part.GetComponent<MeshFilter>().sharedMesh.name);
    }

    // A group placed without a placeable's name (one no placeable owns) stands with all its pieces.
    [Fact]
    public void AGroupPlacedWithoutAPlaceableNameStandsWithItsPieces()
    {
        Game.Play();
        WorldSupervisor world = WorldSupervisor.instance;
        StructureGroup camp = (StructureGroup)world.structureSupervisor.listHolder.items.Single(s => s.structName == "Camp");
        Vector3 player = world.GetPlayerScript().playerObject.transform.position;
        ChunkIndex index = ChunkIndex.GetFromPosition(player, world.GetWorldConfig().sizeOfChunk);
        camp.Place(index, new Vector2(8f, 8f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one);
        EngineHost.Run(1f);
        BasicStructure[] pieces = Placed().Where(s => s.runtimeData.hasPlaceable && s.runtimeData.ingamePlaceableName == null).ToArray();
        Assert.Equal(new[] { "Bush", "Bush", "Hut" }, pieces.Select(s => s.runtimeData.prefabID).OrderBy(n => n));
        Assert.All(pieces, s => Assert.False(s.runtimeData.isCenter));
    }

    static Chunk PlayerChunk(out ChunkIndex index)
    {
        WorldSupervisor world = WorldSupervisor.instance;
        index = ChunkIndex.GetFromPosition(world.GetPlayerScript().playerObject.transform.position, world.GetWorldConfig().sizeOfChunk);
        return world.chunkCreator.chunkIndexToChunk[index];
    }

    // A structure with no scale mode keeps its prefab's scale; one with a scale mode takes a scale in its range.
    [Fact]
    public void OnlyAStructureWithAScaleModeIsScaledAtRandom()
    {
        StructureInfo info = ScriptableObject.CreateInstance<StructureInfo>();
        Assert.Equal(Vector3.one, info.GetScale(RandomNumbers.RNG.GetRandom(1)));
        info.scaleMode = Structures.ScaleMode.Fixed;
        info.scaleMin = info.scaleMax = 2f;
        Assert.Equal(Vector3.one * 2f, info.GetScale(RandomNumbers.RNG.GetRandom(1)));
    }

    // A saved structure whose prefab is not in the structure list is skipped; the chunk's other structures are placed.
    [Fact]
    public void AStructureWithAnUnknownPrefabDoesNotStopTheOthers()
    {
        Game.Play();
        ChunkIndex index;
        Chunk chunk = PlayerChunk(out index);
        StructureInstanceData unknown = new StructureInstanceData("Gone", new Vector2(2f, 2f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one, true, "Player");
        StructureInstanceData bush = new StructureInstanceData("Bush", new Vector2(4f, 4f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one, true, "Player");
        chunk.structureGenerator.AddStructure(new AffectedRegion(unknown, new Rect(2f, 2f, 0f, 0f)), new Bounds(), false, unknown, bush);
        chunk.structureGenerator.UpdateStructures(chunk.GetOrCreateChunkData(), 0);
        EngineHost.Run(1f);
        Assert.True(chunk.structureGenerator.structures.ContainsKey(bush.GetHashCode()));
        Assert.False(chunk.structureGenerator.structures.ContainsKey(unknown.GetHashCode()));

        StructureInstanceData unknown2 = new StructureInstanceData("Gone", new Vector2(5f, 5f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one, true, "Player");
        StructureInstanceData bush2 = new StructureInstanceData("Bush", new Vector2(6f, 6f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one, true, "Player");
        chunk.structureGenerator.ForcePlaceStructure(unknown2);
        chunk.structureGenerator.ForcePlaceStructure(new System.Collections.Generic.List<StructureInstanceData> { unknown2, bush2 });
        Assert.True(chunk.structureGenerator.structures.ContainsKey(bush2.GetHashCode()));
    }

    // A construction site whose building is not known is still taken down when removed.
    [Fact]
    public void ASiteWithoutItsBuildingIsRemoved()
    {
        Game.Play();
        ChunkIndex index;
        Chunk chunk = PlayerChunk(out index);
        StructureInstanceData data = new StructureInstanceData("ConstructionSite", new Vector2(3f, 3f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one, true, "Player");
        chunk.structureGenerator.AddStructure(new AffectedRegion(data, new Rect(3f, 3f, 0f, 0f)), new Bounds(), false, data);
        chunk.structureGenerator.ForcePlaceStructure(data);
        SpawningStructure site = (SpawningStructure)chunk.structureGenerator.structures[data.GetHashCode()];
        site.Remove();
        EngineHost.Run(0.2f);
        Assert.False(chunk.structureGenerator.structures.ContainsKey(data.GetHashCode()));
        Assert.True(site == null);
    }

    static bool WaitForFile(string path, string text)
    {
        for (int i = 0; i < 500; i++)
        {
            if (File.Exists(path) && File.ReadAllText(path) == text)
            {
                return true;
            }
            System.Threading.Thread.Sleep(10);
        }
        return false;
    }

    // Structures handed to the keeper are written to their chunk's file, and a chunk left with none empties its file.
    [Fact]
    public void TheKeeperWritesAChunksStructuresAndEmptiesItsFileWhenTheyAreGone()
    {
        Game.Play();
        ChunkIndex index = new ChunkIndex(40, 0, 40);
        StructureDataKeeper keeper = new StructureDataKeeper();
        StructureInstanceData data = new StructureInstanceData("Bush", new Vector2(3f, 3f), Vector3.zero, 0f, PixelColorsProvider.PixelType.GRASSLAND, Vector3.one, true, "Player");
        string path = Path.Combine(keeper.GetStructureFolder(), keeper.GetFileName(index));
        keeper.SaveStructuresForIndex(new System.Collections.Generic.List<StructureInstanceData> { data }, index);
        Assert.True(WaitForFile(path, JSONHelper.ToJson(new[] { data })));

        keeper.SaveStructuresForIndex(new System.Collections.Generic.List<StructureInstanceData>(), index);
        Assert.True(WaitForFile(path, JSONHelper.ToJson(new StructureInstanceData[0])));
        Assert.Empty(new StructureDataKeeper().LoadFromFile(index));
    }

    // Random structures keep to each structure's limit per chunk.
    [Fact]
    public void RandomStructuresKeepToTheirLimitPerChunk()
    {
        Game.Play();
        StructureSupervisor supervisor = WorldSupervisor.instance.structureSupervisor;
        Color[,] biom = new Color[4, 4];
        for (int x = 0; x < 4; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                biom[x, y] = PixelColorsProvider.GetColor(PixelColorsProvider.PixelType.GRASSLAND);
            }
        }
        RandomStructureProvider provider = new RandomStructureProvider { randMin = 200, randMax = 200 };
        provider.Init(new StructureDataKeeper(), supervisor);
        var placed = provider.GetOrCreateStructuresForData(new ChunkIndex(40, 0, 41), biom, 64).GroupBy(s => s.prefabID).ToArray();
        Assert.Contains(placed, g => g.Key == "Hut");
        Assert.All(placed, g => Assert.True(g.Count() <= supervisor.GetInfoByName(g.Key).limitPerChunk, g.Key + " " + g.Count()));
    }
}
