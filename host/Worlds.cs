// The game's worlds: each one's config (WorldCreatorConfig), its island (a SectorAsset made from the
// world's seed) and the look of its biomes (BiomMaterialsConfig), as the world assets held them.
using System;
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;

namespace Host
{
    /// <summary>
    /// World index i runs from 0 to Count - 1 and picks names[i] and seeds[i] together. Count reads
    /// names.Length, so a name added without a matching seed makes Seed and Sector throw for that
    /// index.
    /// </summary>
    public static class Worlds
    {
        // The side of each island's textures, in pixels, and its polygon count.
        public const int IslandSize = 256;
        public const int IslandPoints = 300;

        static readonly string[] names = { "Green Island", "Sunny Atoll" };
        static readonly int[] seeds = { 7, 8 };

        /// <summary>
        /// Keyed by seed rather than by world index, so two worlds given the same seed share one
        /// SectorAsset. Only Island reads or writes it, under a lock.
        /// </summary>
        static readonly Dictionary<int, SectorAsset> sectors = new Dictionary<int, SectorAsset>();
        /// <summary>
        /// Built for every world at once on the first request; see Config and Materials.
        /// </summary>
        static WorldCreatorConfig[] configs;
        static BiomMaterialsConfig[] materials;

        public static int Count
        {
            get { return names.Length; }
        }

        public static int Seed(int i)
        {
            return seeds[i];
        }

        // The island of a seed, made once per process.
        public static SectorAsset Island(int seed)
        {
            SectorAsset sector;
            // Generation runs inside the lock, so Islands.Make runs at most once per seed. Callers
            // asking for any other seed wait while an island is being made.
            lock (sectors)
            {
                if (!sectors.TryGetValue(seed, out sector))
                {
                    sector = Islands.Make(seed, IslandSize, IslandPoints);
                    sectors[seed] = sector;
                }
            }
            return sector;
        }

        public static SectorAsset Sector(int i)
        {
            return Island(seeds[i]);
        }

        // The configs hold the chunk prefab, which an engine reset destroys: they are made again then.
        public static WorldCreatorConfig Config(int i)
        {
            // Only world i's chunk is checked. Unity makes a destroyed prefab compare equal to
            // null, so after an engine reset the first request rebuilds every world's config with
            // one new shared chunk prefab and one light material.
            if (configs == null || configs[i].chunk == null)
            {
                configs = new WorldCreatorConfig[Count];
                Chunk chunk = ChunkPrefab();
                Material light = new Material(Shader.Find("Standard")) { name = "light", color = new Color(1f, 0.9f, 0.6f) };
                for (int w = 0; w < Count; w++)
                {
                    configs[w] = MakeConfig(w, chunk, light);
                }
            }
            return configs[i];
        }

        public static BiomMaterialsConfig Materials(int i)
        {
            // Unlike the configs, these are made once and never rebuilt.
            if (materials == null)
            {
                materials = new BiomMaterialsConfig[Count];
                for (int w = 0; w < Count; w++)
                {
                    materials[w] = MakeMaterials(w);
                }
            }
            return materials[i];
        }

        static WorldCreatorConfig MakeConfig(int i, Chunk chunk, Material light)
        {
            // Sector(i) makes the island on first use, so the first Config call also generates
            // every world's island.
            SectorAsset sector = Sector(i);
            WorldCreatorConfig config = ScriptableObject.CreateInstance<WorldCreatorConfig>();
            config.name = "WorldConfig" + (i + 1);
            config.worldName = names[i];
            // The texture side follows the island's width, and StartAbove uses it to find the
            // centre texel.
            config.sizeOfTexture = sector.width;
            config.sizeOfChunk = 32;
            config.dataSize = 17;
            config.scaleY = 60f;
            config.limitHeight = 100f;
            config.riverDepth = 0.5f;
            config.lakeDepth = 1f;
            config.oceanHardOffset = 2f;
            config.oceanPerlinScale = 4f;
            config.oceanHeight = 0.5f;
            config.chunk = chunk;
            config.spawningRange = 4;
            config.chunksPerFrame = 3;
            config.chunkLoopTimer = 1f;
            config.colliderChunkDisance = 2f;
            config.lodPow = 1f;
            config.lodDiff = 2f;
            config.lightMaterial = light;
            config.mainResources = GameManagers.MainResources();

            // StartingPolygon returns null when every polygon is ocean or lake, and reading
            // start.id then throws.
            SimplePolygon start = StartingPolygon(sector);
            config.startingPolygonId = start.id;
            config.playerStartingPosition = StartAbove(sector, config, start.centroid);
            return config;
        }

        // The land polygon nearest to the island's centre.
        static SimplePolygon StartingPolygon(SectorAsset sector)
        {
            // The centre is in texel space and uses width on both axes, so the island is treated
            // as square. A width of 256 gives (128, 128).
            Vector2 centre = new Vector2(sector.width / 2f, sector.width / 2f);
            SimplePolygon best = null;
            foreach (SimplePolygon polygon in sector.sector.polygons)
            {
                if (polygon.biomeID == (int)PixelColorsProvider.PixelType.OCEAN || polygon.biomeID == (int)PixelColorsProvider.PixelType.LAKE)
                {
                    continue;
                }
                // Squared distances keep the order and skip the square root. The strict < keeps
                // the earlier polygon on a tie.
                if (best == null || (polygon.centroid.ToVec2() - centre).sqrMagnitude < (best.centroid.ToVec2() - centre).sqrMagnitude)
                {
                    best = polygon;
                }
            }
            return best;
        }

        // Two units above the ground at a texel: the height map's value there (a float packed in the
        // pixel's bytes, r highest) times scaleY; x and z as the world lays the texture out.
        static Vector3 StartAbove(SectorAsset sector, WorldCreatorConfig config, Vector2i texel)
        {
            Color pixel = sector.heightmaps[0].GetPixel(texel.x, texel.y);
            // The bytes go in reversed, a first and r last. On a little-endian machine
            // BitConverter then reads r as the most significant byte.
            byte[] bytes =
            {
                (byte)Mathf.RoundToInt(pixel.a * 255f),
                (byte)Mathf.RoundToInt(pixel.b * 255f),
                (byte)Mathf.RoundToInt(pixel.g * 255f),
                (byte)Mathf.RoundToInt(pixel.r * 255f)
            };
            float height = BitConverter.ToSingle(bytes, 0) * config.scaleY;
            // World units per texel: with sizeOfChunk 32 and dataSize 17 this is 32 / 16 = 2.
            float step = (float)config.sizeOfChunk / (config.dataSize - 1);
            int half = config.sizeOfTexture / 2;
            // Texel x grows as world x shrinks, and both axes are shifted by half a chunk. With
            // half 128 and step 2, texel (128, 128) lands at x = 16, z = -16, and texel (130, 128)
            // at x = 12.
            return new Vector3((half - texel.x) * step + config.sizeOfChunk / 2f, height + 2f, (texel.y - half) * step - config.sizeOfChunk / 2f);
        }

        // The terrain chunk: its mesh, renderer and Chunk, on the Terrain layer.
        static Chunk ChunkPrefab()
        {
            GameObject chunk = EngineHost.NewPrefab("Chunk", typeof(MeshFilter), typeof(MeshRenderer), typeof(Chunk));
            chunk.layer = Gameplay.TerrainLayer;
            return chunk.GetComponent<Chunk>();
        }

        // One plain material per biome, in the palette's colour.
        static BiomMaterialsConfig MakeMaterials(int i)
        {
            BiomMaterialsConfig config = ScriptableObject.CreateInstance<BiomMaterialsConfig>();
            config.name = "BiomMaterials" + (i + 1);
            config.defaultMaterial = new Material(Shader.Find("Standard")) { name = "terrain" };
            config.defaultStructureMaterial = new Material(Shader.Find("Standard")) { name = "structure" };
            config.defaultSwayingStructureMaterial = new Material(Shader.Find("Standard")) { name = "swaying" };
            // Every PixelType except the two skipped values gets an entry. Each of its three
            // materials is a separate Standard material in the palette colour, named after the
            // lowercased biome.
            foreach (PixelColorsProvider.PixelType biom in Enum.GetValues(typeof(PixelColorsProvider.PixelType)))
            {
                if (biom == PixelColorsProvider.PixelType.NOT_PROGRAMED || biom == PixelColorsProvider.PixelType.UNASSIGNED)
                {
                    continue;
                }
                Color color = PixelColorsProvider.GetColor(biom);
                config.bioms.Add(new BiomMaterialsConfig.BiomMaterial
                {
                    biom = biom,
                    color = color,
                    material = new Material(Shader.Find("Standard")) { name = biom.ToString().ToLower(), color = color },
                    structureMaterial = new Material(Shader.Find("Standard")) { name = biom.ToString().ToLower() + ".structure", color = color },
                    swayingStructureMaterial = new Material(Shader.Find("Standard")) { name = biom.ToString().ToLower() + ".swaying", color = color }
                });
            }
            return config;
        }
    }
}
