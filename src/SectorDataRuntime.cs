using UnityEngine;
using WorldGenerator;

/// <summary>
/// Runtime data genearator based on the sector data.
/// </summary>
public class SectorDataRuntime : ChunkDataProvider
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

        Vector2i start = texturePos = GetGridPosition(index);

        if (CheckSampling(start, blockSize))
            return base.GetPointsPositions(size, index, sizeStep, scale, lod, out texturePos);

        float[,] data = keeper.GetHeightsRect(start.x, start.y, blockSize, 0);
        data.MultiplyScalar(scale);
        return ChunkData.GetSmallerData(size, data);
    }


    public override Color[,] GetPointsColor(ChunkIndex index, int size, int lod)
    {
        if (keeper == null)
            return base.GetPointsColor(index, size, lod);

        Vector2i start = GetGridPosition(index);

        if (CheckSampling(start, blockSize))
            return base.GetPointsColor(index, size, lod);

        return ChunkData.GetSmallerDataFlat(size, keeper.GetColors(start.x, start.y, blockSize, blockSize,0));
    }

    private Vector2i GetGridPosition(ChunkIndex index)
    {
        Vector2i gridPos = index.GetGridPosition(blockSize); // get height data
        gridPos.x *= -1;
        gridPos += halfSize;
        return gridPos;
    }

    private bool CheckSampling(Vector2i start, int sampleSize)
    {
        if (start.x + sampleSize > sectorSize)
            return true;
        if (start.x  < 0)
            return true;

        if (start.y + sampleSize > sectorSize)
            return true;
        if (start.y  < 0)
            return true;

        return false;
    }
}
