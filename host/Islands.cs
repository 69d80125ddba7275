// The island of each world: the game's SectorGenerator and SectorDrawer run from the world's seed
// into a SectorAsset, in place of the asset the editor tool saved.
using UnityEngine;
using WorldGenerator;
using WorldGenerator.MapAssigners;
using WorldGenerator.PointsGenerators;

namespace Host
{
    public static class Islands
    {
        // size: the texture side (the world's sizeOfTexture); keep size / sqrt(points) well above
        // the config's minimal distance between polygon centres (10).
        public static SectorAsset Make(int seed, int size = 1024, int points = 1000)
        {
            SectorConfig config = Config(seed, size, points);
            Sector sector = new SectorGenerator(config).GenerateSector();

            SectorAsset asset = ScriptableObject.CreateInstance<SectorAsset>();
            asset.name = "island" + seed;
            asset.width = size;
            asset.sector = new SimpleSector(sector);
            asset.biomesTextures = new[] { Draw(sector, config, SectorDrawer.RenderMode.WORLD) };
            asset.heightmaps = new[] { Draw(sector, config, SectorDrawer.RenderMode.HEIGHT_MAP) };
            asset.lakes = sector.lakes;
            return asset;
        }

        public static SectorConfig Config(int seed, int size, int points)
        {
            return new SectorConfig()
            {
                pointsGenerator = new HaltonSequencePointsGenerator() { pointsCount = points },
                pointsRelaxationIterations = 2,
                width = size,
                height = size,
                landSeed = seed,
                detailsSeed = seed + 1,
                // In the order each one's data needs.
                biomesAssigners = new MapAssigner[]
                {
                    new ElevationByDistanceMapAssigner(),
                    new ElevationRedistributionMapAssigner(),
                    new CornerDownslopesAssigner(),
                    new RiversBasedOnDownslopesMapAssigner(),
                    new MoistureByWaterDistanceMapAssigner(),
                    new MoistureRedistributionMapAssigner(),
                    new WhittakerBiomesMapAssigner(),
                    new LakesFinderAssigner(),
                    new AssureWaterEdgesElevationMapAssigner()
                }
            };
        }

        public static Texture2D Draw(Sector sector, SectorConfig config, SectorDrawer.RenderMode mode)
        {
            SectorDrawerConfig drawerConfig = new SectorDrawerConfig()
            {
                width = config.width,
                height = config.height,
                renderMode = mode,
                biomesProvider = config.biomesProvider,
                beachesWidth = 1,
                riversWidth = 1
            };
            return new SectorDrawer(sector, drawerConfig).Draw();
        }
    }
}
