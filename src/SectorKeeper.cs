// The pixel store of the world being played. It holds the sector's height map (values 0..1, each
// packed in a pixel as SectorDrawer.HeightToColor does) and its biome colours, at full size (lod 0)
// and halved per lod, and answers chunks for rects of them in texture order. It knows which
// districts (the sector's polygons) touch which chunks, which resources stand in which district,
// flattens the ground under structures and keeps the edited height map in the world's folder.
//
// Texture and world: with H = half the texture side, D = dataSize and S = sizeOfChunk, chunk
// (ix, iz) covers texels x = H - ix(D-1) .. H - ix(D-1) + D-1 (mirrored: world x grows as texel x
// falls) and y = H + iz(D-1) .. H + iz(D-1) + D-1.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WorldGenerator;

public class SectorKeeper
{
    // Chunks reach past the map (the ocean around the island): a chunk no district touches has none.
    public class DistrictsOfChunks : Dictionary<ChunkIndex, List<SimplePolygon>>
    {
        public new List<SimplePolygon> this[ChunkIndex index]
        {
            get
            {
                List<SimplePolygon> districts;
                return TryGetValue(index, out districts) ? districts : new List<SimplePolygon>();
            }
            set
            {
                base[index] = value;
            }
        }
    }

    private const string HEIGHT_MAP_FILE = "{0}_heightmap.bytes";
    // The world's store keeps this key, followed by the district's id, for each district bought.
    public const string BOUGHT_DISTRICT_KEY = "district.bought.";

    private SectorAsset sector;
    private WorldCreatorConfig config;
    private int size;

    // The height map the world edits; after writing to it, SetMapDirty makes the next read take it.
    public Texture2D runtimeHeightMapTexture;
    private Texture2D runtimeBiomTexture;

    // index = lod
    private List<float[]> heights = new List<float[]>();
    private List<Color[]> colors = new List<Color[]>();
    private Dictionary<int, Texture2D> biomTextures = new Dictionary<int, Texture2D>();
    private bool mapDirty;
    private bool biomDirty;

    public DistrictsOfChunks chunksToDiscricts = new DistrictsOfChunks();
    public Dictionary<int, List<ChunkIndex>> discrictsToChunks = new Dictionary<int, List<ChunkIndex>>();

    private Dictionary<string, int> resourceToDistrict = new Dictionary<string, int>();
    private Dictionary<int, Dictionary<string, int>> districtResources = new Dictionary<int, Dictionary<string, int>>();

    public SectorKeeper(SectorAsset sector, WorldCreatorConfig config)
    {
        this.sector = sector;
        this.config = config;
        size = sector.heightmaps[0].width;

        runtimeHeightMapTexture = CopyTexture(sector.heightmaps[0]);
        LoadHeightMap();
        runtimeBiomTexture = CopyTexture(sector.biomesTextures[0]);

        heights.Add(DecodeHeights(runtimeHeightMapTexture.GetPixels()));
        colors.Add(runtimeBiomTexture.GetPixels());

        MapDistricts();
    }

    public SectorAsset GetCurrentSector()
    {
        return sector;
    }

    public void SetMapDirty()
    {
        mapDirty = true;
    }

    public void SetBiomDirty()
    {
        biomDirty = true;
    }

    // Heights of a size x size rect starting at texel (x, y) of the lod's map, as a chunk lays
    // them out: [i, j] with i along world x (texture x mirrored) and j along texture y.
    public float[,] GetHeightsRect(int x, int y, int size, int lod)
    {
        float[] lodHeights = GetLodHeights(lod);
        int side = LodSide(lod);
        float[,] rect = new float[size, size];
        for (int tx = 0; tx < size; tx++)
        {
            for (int ty = 0; ty < size; ty++)
            {
                rect[size - 1 - tx, ty] = lodHeights[Clamp(y + ty, side) * side + Clamp(x + tx, side)];
            }
        }
        return rect;
    }

    // Biome colours of a rect of the lod's map, row by row from the bottom (texture order).
    public Color[] GetColors(int x, int y, int width, int height, int lod)
    {
        Color[] lodColors = GetLodColors(lod);
        int side = LodSide(lod);
        Color[] rect = new Color[width * height];
        for (int ty = 0; ty < height; ty++)
        {
            for (int tx = 0; tx < width; tx++)
            {
                rect[ty * width + tx] = lodColors[Clamp(y + ty, side) * side + Clamp(x + tx, side)];
            }
        }
        return rect;
    }

    public Color GetColor(Vector2i position, int lod)
    {
        int side = LodSide(lod);
        return GetLodColors(lod)[Clamp(position.y, side) * side + Clamp(position.x, side)];
    }

    // Full-size heights (0..1) of a rect, read from the runtime height map, in texture order.
    public float[] GetHeights(int x, int y, int width, int height)
    {
        return DecodeHeights(runtimeHeightMapTexture.GetPixels(x, y, width, height));
    }

    // World height at a full-size texel.
    public float GetHeightReal(Vector2i position)
    {
        return GetLodHeights(0)[Clamp(position.y, size) * size + Clamp(position.x, size)] * config.scaleY;
    }

    // Paints a width x height block of the biome map from the given texel.
    public void SetColors(Vector2i position, Color color, int width, int height)
    {
        Color[] full = colors[0];
        for (int ty = Mathf.Max(0, position.y); ty < Mathf.Min(size, position.y + height); ty++)
        {
            for (int tx = Mathf.Max(0, position.x); tx < Mathf.Min(size, position.x + width); tx++)
            {
                full[ty * size + tx] = color;
                runtimeBiomTexture.SetPixel(tx, ty, color);
            }
        }
        runtimeBiomTexture.Apply();
        biomDirty = true;
    }

    public Texture2D GetBiomTexture(int lod)
    {
        GetLodColors(lod);
        if (lod == 0)
        {
            return runtimeBiomTexture;
        }
        Texture2D texture;
        if (!biomTextures.TryGetValue(lod, out texture))
        {
            int side = LodSide(lod);
            texture = new Texture2D(side, side, TextureFormat.RGBA32, false);
            texture.filterMode = FilterMode.Point;
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.SetPixels(colors[lod]);
            texture.Apply();
            biomTextures[lod] = texture;
        }
        return texture;
    }

    public Texture2D GetBiomTextureCopy()
    {
        return CopyTexture(runtimeBiomTexture);
    }

    // The world height of the lake nearest to a world position; 0 when the sector has none.
    public float GetHeightOfNearestLake(Vector3 position)
    {
        if (sector.lakes == null || sector.lakes.Count == 0)
        {
            return 0f;
        }
        Vector2 texel = WorldToTexel(position).ToVec2();
        Lake nearest = sector.lakes[0];
        foreach (Lake lake in sector.lakes)
        {
            if ((lake.possibleCenter.ToVec2() - texel).sqrMagnitude < (nearest.possibleCenter.ToVec2() - texel).sqrMagnitude)
            {
                nearest = lake;
            }
        }
        return nearest.elevation * config.scaleY;
    }

    // Flattens the heights inside a structure's region (a rect in the chunk's data grid, x along
    // world x, y along world z) to the region's height. True when a height changed.
    public bool UseAffectedRegion(ChunkIndex index, AffectedRegion region)
    {
        float[] full = GetLodHeights(0);
        int step = config.dataSize - 1;
        int originX = size / 2 - index.x * step;
        int originY = size / 2 + index.z * step;
        float target = region.posY / config.scaleY;
        bool changed = false;

        for (int gx = Mathf.FloorToInt(region.region.xMin); gx <= Mathf.CeilToInt(region.region.xMax); gx++)
        {
            for (int gy = Mathf.FloorToInt(region.region.yMin); gy <= Mathf.CeilToInt(region.region.yMax); gy++)
            {
                int tx = originX + step - gx;
                int ty = originY + gy;
                if (tx < 0 || ty < 0 || tx >= size || ty >= size)
                {
                    continue;
                }
                if (Mathf.Abs(full[ty * size + tx] - target) > 0.00001f)
                {
                    full[ty * size + tx] = target;
                    runtimeHeightMapTexture.SetPixel(tx, ty, SectorDrawer.HeightToColor(target));
                    changed = true;
                }
            }
        }

        region.used = true;
        if (changed)
        {
            runtimeHeightMapTexture.Apply();
            heights.RemoveRange(1, heights.Count - 1);
        }
        return changed;
    }

    // Writes the runtime height map to the world's folder; the next start of this world reads it.
    public void SaveHeightMap()
    {
        Color[] pixels = runtimeHeightMapTexture.GetPixels();
        byte[] data = new byte[pixels.Length * 4];
        for (int i = 0; i < pixels.Length; i++)
        {
            Array.Copy(BitConverter.GetBytes(DecodeHeight(pixels[i])), 0, data, i * 4, 4);
        }
        AsyncFileSave.SaveImageFile(new SaveImageInfo(WorldSupervisor.directory + "/", GetHeightMapFileName(), data));
    }

    public static Vector3 GetMapPositionFromPolygon(Vector2i position)
    {
        WorldCreatorConfig config = WorldSupervisor.instance.GetWorldConfig();
        return TexelToWorld(position, config);
    }

    public int GetDistrictFromChunkAndPosition(ChunkIndex index, Vector3 position)
    {
        List<SimplePolygon> polygons;
        if (!chunksToDiscricts.TryGetValue(index, out polygons))
        {
            return -1;
        }
        Vector2 point = new Vector2(position.x, position.z);
        foreach (SimplePolygon polygon in polygons)
        {
            if (Chunk.IsPointInPolygon(GetOutline(polygon), point))
            {
                return polygon.id;
            }
        }
        return -1;
    }

    public void RegisterResourceInDistrict(ChunkIndex index, Vector3 position, string resourceId, string itemName)
    {
        if (resourceToDistrict.ContainsKey(resourceId))
        {
            return;
        }
        int district = GetDistrictFromChunkAndPosition(index, position);
        resourceToDistrict[resourceId] = district;

        Dictionary<string, int> resources;
        if (!districtResources.TryGetValue(district, out resources))
        {
            resources = new Dictionary<string, int>();
            districtResources[district] = resources;
        }
        int count;
        resources.TryGetValue(itemName, out count);
        resources[itemName] = count + 1;
    }

    public int GetResourceDistric(string resourceId)
    {
        int district;
        return resourceToDistrict.TryGetValue(resourceId, out district) ? district : -1;
    }

    // Item name to the number of such resources seen in the district.
    public Dictionary<string, int> GetDistrictResources(int district)
    {
        Dictionary<string, int> resources;
        if (!districtResources.TryGetValue(district, out resources))
        {
            return new Dictionary<string, int>();
        }
        return new Dictionary<string, int>(resources);
    }

    private float[] GetLodHeights(int lod)
    {
        if (mapDirty)
        {
            mapDirty = false;
            heights.Clear();
            heights.Add(DecodeHeights(runtimeHeightMapTexture.GetPixels()));
        }
        while (heights.Count <= lod)
        {
            heights.Add(Halve(heights[heights.Count - 1], LodSide(heights.Count - 1)));
        }
        return heights[lod];
    }

    private Color[] GetLodColors(int lod)
    {
        if (biomDirty)
        {
            biomDirty = false;
            colors.RemoveRange(1, colors.Count - 1);
            biomTextures.Clear();
        }
        while (colors.Count <= lod)
        {
            colors.Add(Halve(colors[colors.Count - 1], LodSide(colors.Count - 1)));
        }
        return colors[lod];
    }

    private int LodSide(int lod)
    {
        return Mathf.Max(1, size >> lod);
    }

    // Every other sample of every other row: a biome colour stays a palette colour.
    private static T[] Halve<T>(T[] source, int side)
    {
        int half = Mathf.Max(1, side / 2);
        T[] result = new T[half * half];
        for (int y = 0; y < half; y++)
        {
            for (int x = 0; x < half; x++)
            {
                result[y * half + x] = source[Mathf.Min(side - 1, y * 2) * side + Mathf.Min(side - 1, x * 2)];
            }
        }
        return result;
    }

    private static int Clamp(int value, int side)
    {
        return Mathf.Clamp(value, 0, side - 1);
    }

    private static float[] DecodeHeights(Color[] pixels)
    {
        float[] result = new float[pixels.Length];
        for (int i = 0; i < pixels.Length; i++)
        {
            result[i] = DecodeHeight(pixels[i]);
        }
        return result;
    }

    // The inverse of SectorDrawer.HeightToColor: r is the float's highest byte, a its lowest.
    private static float DecodeHeight(Color color)
    {
        byte[] bytes = new byte[]
        {
            (byte)Mathf.RoundToInt(color.a * 255f),
            (byte)Mathf.RoundToInt(color.b * 255f),
            (byte)Mathf.RoundToInt(color.g * 255f),
            (byte)Mathf.RoundToInt(color.r * 255f)
        };
        if (!BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }
        return BitConverter.ToSingle(bytes, 0);
    }

    private void LoadHeightMap()
    {
        string path = Path.Combine(WorldSupervisor.directory, GetHeightMapFileName());
        if (!File.Exists(path))
        {
            return;
        }
        byte[] data = File.ReadAllBytes(path);
        if (data.Length != size * size * 4)
        {
            return;
        }
        Color[] pixels = new Color[size * size];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = SectorDrawer.HeightToColor(BitConverter.ToSingle(data, i * 4));
        }
        runtimeHeightMapTexture.SetPixels(pixels);
        runtimeHeightMapTexture.Apply();
    }

    private string GetHeightMapFileName()
    {
        return string.Format(HEIGHT_MAP_FILE, config.worldName);
    }

    // Each chunk of the texture's area gets the districts whose bounds reach into it; each district
    // gets those chunks. Districts learn where they stand in the world.
    private void MapDistricts()
    {
        int step = config.dataSize - 1;
        int half = size / 2;
        int range = half / step + 1;
        for (int ix = -range; ix <= range; ix++)
        {
            for (int iz = -range; iz <= range; iz++)
            {
                chunksToDiscricts[new ChunkIndex(ix, 0, iz)] = new List<SimplePolygon>();
            }
        }

        foreach (SimplePolygon polygon in sector.sector.polygons)
        {
            Vector3 center = TexelToWorld(polygon.centroid, config);
            polygon.realWorldPosition = new Vector3(center.x, GetHeightReal(polygon.centroid), center.z);
            discrictsToChunks[polygon.id] = new List<ChunkIndex>();

            List<Vector2i> points = polygon.GetPoints();
            if (points.Count == 0)
            {
                continue;
            }
            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            foreach (Vector2i point in points)
            {
                minX = Mathf.Min(minX, point.x);
                maxX = Mathf.Max(maxX, point.x);
                minY = Mathf.Min(minY, point.y);
                maxY = Mathf.Max(maxY, point.y);
            }

            int ixMin = Mathf.CeilToInt((half - maxX) / (float)step);
            int ixMax = Mathf.FloorToInt((half - minX + step) / (float)step);
            int izMin = Mathf.CeilToInt((minY - half - step) / (float)step);
            int izMax = Mathf.FloorToInt((maxY - half) / (float)step);
            for (int ix = ixMin; ix <= ixMax; ix++)
            {
                for (int iz = izMin; iz <= izMax; iz++)
                {
                    ChunkIndex index = new ChunkIndex(ix, 0, iz);
                    List<SimplePolygon> list;
                    if (!chunksToDiscricts.TryGetValue(index, out list))
                    {
                        list = new List<SimplePolygon>();
                        chunksToDiscricts[index] = list;
                    }
                    list.Add(polygon);
                    discrictsToChunks[polygon.id].Add(index);
                }
            }
        }

        // The district the player starts in is theirs from the start, and so are those bought.
        if (config.startingPolygonId >= 0 && config.startingPolygonId < sector.sector.polygons.Count)
        {
            sector.sector.polygons[config.startingPolygonId].isOwned = true;
        }
        foreach (SimplePolygon polygon in sector.sector.polygons)
        {
            polygon.isOwned |= WorldPlayerPrefs.get.GetBool(BOUGHT_DISTRICT_KEY + polygon.id);
        }
    }

    // The polygon's corners in world x, z, in order around its centre.
    private static Vector2[] GetOutline(SimplePolygon polygon)
    {
        List<Vector2> outline = new List<Vector2>();
        foreach (Vector2i point in polygon.GetPoints())
        {
            Vector3 world = GetMapPositionFromPolygon(point);
            outline.Add(new Vector2(world.x, world.z));
        }
        outline.Sort((a, b) => Mathf.Atan2(a.x - polygon.realWorldPosition.x, a.y - polygon.realWorldPosition.z)
            .CompareTo(Mathf.Atan2(b.x - polygon.realWorldPosition.x, b.y - polygon.realWorldPosition.z)));
        return outline.ToArray();
    }

    private Vector2i WorldToTexel(Vector3 position)
    {
        float step = (float)config.sizeOfChunk / (config.dataSize - 1);
        int half = size / 2;
        return new Vector2i(
            Mathf.RoundToInt(half - (position.x - config.sizeOfChunk / 2f) / step),
            Mathf.RoundToInt(half + (position.z + config.sizeOfChunk / 2f) / step));
    }

    private static Vector3 TexelToWorld(Vector2i texel, WorldCreatorConfig config)
    {
        float step = (float)config.sizeOfChunk / (config.dataSize - 1);
        int half = config.sizeOfTexture / 2;
        return new Vector3(
            (half - texel.x) * step + config.sizeOfChunk / 2f,
            0f,
            (texel.y - half) * step - config.sizeOfChunk / 2f);
    }

    private static Texture2D CopyTexture(Texture2D source)
    {
        Texture2D copy = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
        copy.filterMode = FilterMode.Point;
        copy.wrapMode = TextureWrapMode.Clamp;
        copy.SetPixels(source.GetPixels());
        copy.Apply();
        return copy;
    }
}
