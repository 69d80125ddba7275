/*
 * Supplies chunk heights and colours by reading rectangles out of the current sector held by a
 * SectorKeeper. It maps each chunk index to a texture start, with the x axis mirrored and the
 * sector's centre as origin, both scaled down by 2^lod. Init must run with
 * SectorDataInitialization first. If it has not, or if the requested rectangle falls outside the
 * sector texture at that lod, both getters fall back to the base provider.
 */
using UnityEngine;
using WorldGenerator;

/// <summary>
/// Runtime data genearator based on the sector data.
/// </summary>
public class SectorDataProvider : ChunkDataProvider
{
    /// <summary>
    ///Keeper of the data.
    /// </summary>
    private SectorKeeper keeper;

    /// <summary>
    /// Size of one data "block"
    /// </summary>
    private int blockSize;
    /// <summary>
    /// Size of the sector.
    /// </summary>
    private int sectorSize;
    /// <summary>
    /// Helper size, half of the sector size.
    /// </summary>
    private int halfSize;

    /// <summary>
    /// Initialization of the data provider.
    /// </summary>
    /// <param name="data">Initialialization data.</param>
    public override void Init(InitializationProviderData data)
    {
        SectorDataInitialization initData = data as SectorDataInitialization;

        // Other init data types leave keeper null, and that null is what sends both getters to the
        // base fallback.
        if (initData == null)
            return;

        this.keeper = initData.sectorKeeper;
        this.blockSize = initData.blockSize;
        this.sectorSize = keeper.GetCurrentSector().width;
        this.halfSize = sectorSize / 2;
    }

    public override float[,] GetPointsPositions(int size, ChunkIndex index, float sizeStep, float scale, int lod, out Vector2i texturePos)
    {
        if (keeper == null)
            return base.GetPointsPositions(size, index, sizeStep, scale, lod, out texturePos);

        Vector2i start = texturePos = GetGridPosition(index, lod);

        // The sector texture at this lod is sectorSize / 2^lod wide; with sectorSize 1024 and lod
        // 2, any start that would read past 256 falls back.
        if (CheckSampling(start, size, sectorSize/(int)Mathf.Pow(2, lod)))
            return base.GetPointsPositions(size, index, sizeStep, scale, lod, out texturePos);

        float[,] data = keeper.GetHeightsRect(start.x, start.y, size, lod);
        // Heights are scaled by the same factor that the base generator receives, and the result
        // of MultiplyScalar is returned.
        return data.MultiplyScalar(scale);
    }


    public override Color[,] GetPointsColor(ChunkIndex index, int size, int lod)
    {
        if (keeper == null)
            return base.GetPointsColor(index, size, lod);

        Vector2i start = GetGridPosition(index, lod);

        if (CheckSampling(start, size, sectorSize / (int)Mathf.Pow(2, lod)))
            return base.GetPointsColor(index, size, lod);

        return To2D(keeper.GetColors(start.x, start.y, size, size, lod), size);
    }

    /// <summary>
    /// Converts the flat colour array from row-major order (index z * size + x) into [x, z] order
    /// while mirroring x; with size 4, element 1 (x 1, z 0) lands at [2, 0].
    /// </summary>
    private Color[,] To2D(Color[] orginal, int size)
    {
        Color[,] toR = new Color[size, size];

        for (int x = 0; x < size; x++)
        {
            for (int z = 0; z < size; z++)
            {
                toR[size - x - 1, z] = orginal[z * size+x];
            }
        }

        return toR;
    }

    /// <summary>
    /// The static variant does not use this instance's fields; its step and centre offset come from
    /// the world config's dataSize and sizeOfTexture.
    /// </summary>
    public static Vector2i GetGridPosition(ChunkIndex index)
    {
        Vector2i gridPos = index.GetGridPosition(WorldSupervisor.instance.GetWorldConfig().dataSize); // get height data
        gridPos.x *= -1;
        gridPos += WorldSupervisor.instance.GetWorldConfig().sizeOfTexture / 2;

        return gridPos;
    }

    public Vector2i GetGridPosition(ChunkIndex index, int lod)
    {
        int mul = (int)Mathf.Pow(2, lod);
        // The step per chunk shrinks with lod while keeping the shared edge; with blockSize 129
        // and lod 1 it is 64 / 1 + 1 = 65.
        Vector2i gridPos = index.GetGridPosition((blockSize - 1) / mul + 1); // get height data
        gridPos.x *= -1;
        gridPos += halfSize/mul;
        return gridPos;
    }

    /// <summary>
    /// Returns true when the square [start, start + sampleSize) is not fully inside [0,
    /// textureSize) on both axes, meaning the caller must fall back.
    /// </summary>
    private bool CheckSampling(Vector2i start, int sampleSize, int textureSize)
    {
        if (start.x + sampleSize > textureSize)
            return true;
        if (start.x  < 0)
            return true;

        if (start.y + sampleSize > textureSize)
            return true;
        if (start.y  < 0)
            return true;

        return false;
    }
}
