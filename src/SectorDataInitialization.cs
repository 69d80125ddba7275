using UnityEngine;

/// <summary>
/// Initialization data for the sector data generator.
/// </summary>
public class SectorDataInitialization : InitializationProviderData
{
    /// <summary>
    /// Size of a chunk.
    /// </summary>
    public int blockSize;

    /// <summary>
    /// Sector keeper, the main storage of level data.
    /// </summary>
    public SectorKeeper sectorKeeper;

    /// <summary>
    /// Initialization data constructor.
    /// </summary>
    /// <param name="blockSize">size of a chunk.</param>
    /// <param name="keeper">sector data storage.</param>
    public SectorDataInitialization(int blockSize, SectorKeeper keeper)
    {
        this.blockSize = blockSize;
        this.sectorKeeper = keeper;
    }
}
