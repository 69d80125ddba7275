/*
 * Checks the island generator used for worlds: it builds a Sector from Islands.Config, draws it to
 * textures and packs it into a SectorAsset. The assertions cover land and biome placement,
 * drawing, rivers and lakes. Each test calls EngineHost.Reset first, and determinism is checked by
 * generating twice with the same arguments and comparing the results. The numbers 256 and 150
 * appear as the asset's width and polygon count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using WorldGenerator;
using WorldGenerator.LandAssigners;
using Xunit;

public class WorldGeneratorTests
{
    /// <summary>
    /// Maps biome ids to their pixel colours and back.
    /// </summary>
    static readonly PixelColorsProvider palette = new PixelColorsProvider();

    /// <summary>
    /// Picks the polygon whose position is closest to (x, y) by squared distance; First throws on a
    /// sector with no polygons.
    /// </summary>
    static Polygon Nearest(Sector sector, int x, int y)
    {
        return sector.polygons.OrderBy(p => (p.position - new Vector2i(x, y)).ToVec2().sqrMagnitude).First();
    }

    /// <summary>
    /// Flattens every polygon's position, land flag and biome and every corner's position, type,
    /// elevation and moisture, in list order, so equal strings mean these fields match one for one.
    /// </summary>
    static string Describe(Sector sector)
    {
        return string.Join(";", sector.polygons.Select(p => p.position.x + "," + p.position.y + "," + p.land + "," + p.biomeID))
            + string.Join(";", sector.corners.Select(c => c.position.x + "," + c.position.y + "," + c.type + "," + c.elevation + "," + c.moisture));
    }

    [Fact]
    public void GeneratesTheSameIslandFromTheSameSeed()
    {
        EngineHost.Reset();
        Sector sector = new SectorGenerator(Islands.Config(4, 256, 150)).GenerateSector();

        // The sector's centre (128, 128) lies on land and its corner (0, 0) in the ocean.
        Assert.True(Nearest(sector, 128, 128).land);
        Assert.Equal(palette.GetOceanID(), Nearest(sector, 0, 0).biomeID);
        int[] biomes = { palette.GetBareID(), palette.GetDesertID(), palette.GetRainForestID(), palette.GetGrasslandID(), palette.GetSnowID(), palette.GetTundraID() };
        Assert.All(sector.polygons.Where(p => p.land), p => Assert.Contains(p.biomeID, biomes));
        Assert.All(sector.corners, c => Assert.InRange(c.elevation, 0f, 1f));

        // A second generator with the same config must reproduce every field Describe records.
        Sector again = new SectorGenerator(Islands.Config(4, 256, 150)).GenerateSector();
        Assert.Equal(Describe(sector), Describe(again));
    }

    [Fact]
    public void DrawsTheBiomesInThePaletteColoursAndTheHeightsAsFloats()
    {
        EngineHost.Reset();
        SectorConfig config = Islands.Config(4, 256, 150);
        Sector sector = new SectorGenerator(config).GenerateSector();

        Texture2D world = Islands.Draw(sector, config, SectorDrawer.RenderMode.WORLD);
        Texture2D heights = Islands.Draw(sector, config, SectorDrawer.RenderMode.HEIGHT_MAP);

        // Every distinct colour in the world texture maps back to a programmed pixel type.
        Assert.All(world.GetPixels().Distinct(), c => Assert.NotEqual(PixelColorsProvider.PixelType.NOT_PROGRAMED, PixelColorsProvider.ColorToPixelType(c)));
        Polygon centre = Nearest(sector, 128, 128);
        Assert.Equal(palette.PixelTypeIDToColor(centre.biomeID), world.GetPixel(centre.position.x, centre.position.y));
        Color packed = heights.GetPixel(centre.position.x, centre.position.y);
        // The height map stores a float's four bytes in the colour channels. Each channel times
        // 255 is rounded back to a byte, and the bytes are fed to ToSingle in a, b, g, r order.
        float height = BitConverter.ToSingle(new[] { packed.a, packed.b, packed.g, packed.r }.Select(v => (byte)Mathf.RoundToInt(v * 255)).ToArray(), 0);
        // The drawn height at the centre lies between its corners' lowest and highest elevation,
        // with 0.01 slack above.
        Assert.InRange(height, centre.corners.Min(c => c.elevation), centre.corners.Max(c => c.elevation) + 0.01f);
    }

    [Fact]
    public void MakesAWorldsSectorAssetFromItsSeed()
    {
        EngineHost.Reset();
        SectorAsset asset = Islands.Make(4, 256, 150);

        Assert.Equal(256, asset.width);
        Assert.Equal(150, asset.sector.polygons.Count);
        foreach (SimplePolygon polygon in asset.sector.polygons)
        {
            // A polygon's id is its index in the list, and every neighbour lists it back.
            Assert.Same(polygon, asset.sector.polygons[polygon.id]);
            Assert.All(polygon.neighours, n => Assert.Contains(polygon.id, asset.sector.polygons[n].neighours));
        }
        // Takes the first polygon whose biome id is above the beach's.
        SimplePolygon land = asset.sector.polygons.First(p => p.biomeID > palette.GetBeachID());
        Assert.Equal(palette.PixelTypeIDToColor(land.biomeID), asset.biomesTextures[0].GetPixel(land.centroid.x, land.centroid.y));
        Assert.True(land.area > 0);

        SectorAsset again = Islands.Make(4, 256, 150);
        // Making the asset again gives identical biome and height textures.
        Assert.Equal(asset.biomesTextures[0].GetPixels(), again.biomesTextures[0].GetPixels());
        Assert.Equal(asset.heightmaps[0].GetPixels(), again.heightmaps[0].GetPixels());
    }

    [Fact]
    public void RandomNumberChecksPassFromTheContextMenu()
    {
        EngineHost.Reset();
        // Registering the scenes lets "Empty" load; one frame completes the load before the menu
        // items run on RandomNumbersTests.
        Scenes.Register();
        SceneManager.LoadScene("Empty");
        EngineHost.Frame();

        Assert.Equal("ran Test Randoms Determinity on RandomNumbersTests", Commands.Run("menu Test Randoms Determinity"));
        Assert.Equal("ran Test Noises Determinity on RandomNumbersTests", Commands.Run("menu Test Noises Determinity"));
    }

    [Fact]
    public void RiversRunDownTheSlopesFromInland()
    {
        EngineHost.Reset();
        Sector sector = new SectorGenerator(Islands.Config(4, 256, 150)).GenerateSector();

        List<Edge> rivers = sector.edges.Where(e => e.type == EdgeType.RIVER).ToList();
        Assert.NotEmpty(rivers);
        // Every river edge runs along a corner's downslope link, in one direction or the other.
        Assert.All(rivers, e => Assert.True(e.corner1.downslope == e.corner2 || e.corner2.downslope == e.corner1));
    }

    /// <summary>
    /// Marks as land only a ring around the sector's centre, leaving enclosed water inside it.
    /// </summary>
    class RingLandAssigner : LandAssigner
    {
        public override void Assign(Sector sector)
        {
            foreach (Polygon p in sector.polygons)
            {
                // r is the distance from the centre as a fraction of the width. For a sector 256
                // wide, land runs from about 30.7 to 89.6 pixels out (0.12 and 0.35 times 256).
                // The corner (0, 0), at r ≈ 0.71, stays ocean.
                float r = (p.position.ToVec2() - new Vector2(sectorWidth / 2, sectorHeight / 2)).magnitude / sectorWidth;
                p.land = r > 0.12f && r < 0.35f;
            }
        }
    }

    [Fact]
    public void WaterInsideTheIslandIsALake()
    {
        EngineHost.Reset();
        SectorConfig config = Islands.Config(4, 256, 150);
        config.landAssigner = new RingLandAssigner();
        Sector sector = new SectorGenerator(config).GenerateSector();

        Polygon centre = Nearest(sector, 128, 128);
        Assert.Equal(palette.GetLakeID(), centre.biomeID);
        Assert.Equal(palette.GetOceanID(), Nearest(sector, 0, 0).biomeID);
        // Exactly one lake forms, and its start–end box contains the centre polygon.
        Lake lake = Assert.Single(sector.lakes);
        Assert.InRange(centre.position.x, lake.start.x, lake.end.x);
        Assert.InRange(centre.position.y, lake.start.y, lake.end.y);
    }
}
