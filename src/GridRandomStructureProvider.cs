/*
 * Supplies the structure list for a chunk. It loads the saved list, and when that list is null or
 * empty, or the data keeper asks for a new randomization, it scatters structures on a jittered
 * grid, saves them and marks the chunk as randomized.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridRandomStructureProvider : StructureDataProvider
{
    public int resoulution;
    public ProbabilityByType probability;
    private float gridPosRandom = 0.5f;

    public override void Init(StructureDataKeeper dataKeeper, StructureSupervisor supervisor)
    {
        base.Init(dataKeeper, supervisor);
    }

    public override List<StructureInstanceData> GetOrCreateStructuresForData(ChunkIndex index, Color[,] biomData, int sizeReal)
    {
        List<StructureInstanceData> structures = GetStructuresForIndex(index);
        if (structures == null || structures.Count == 0 || dataKeeper.ShouldRandomize(index))
        {
            if (structures == null)
            {
                structures = new List<StructureInstanceData>();
            }
            RandomizeStrutures(index, structures, biomData, sizeReal);
            dataKeeper.SaveStructuresForIndex(structures, index, false);
            dataKeeper.SetRandomized(index);
        }
        return structures;
    }

    public override List<StructureInstanceData> GetStructuresForIndex(ChunkIndex index)
    {
        return dataKeeper.LoadStructuresForIndex(index);
    }

    /// <summary>
    /// Splits sizeReal - 1 into resoulution cells on each axis. For example, sizeReal 65 and
    /// resoulution 8 give cells of 8 with a half cell of 4, so cell x = 2 is centred at 20, before
    /// jitter scaled by gridPosRandom. The generator is seeded from the chunk index's hash code, so
    /// the layout depends on the chunk.
    /// </summary>
    private void RandomizeStrutures(ChunkIndex index, List<StructureInstanceData> list, Color[,] biomData, int sizeReal)
    {
        // Converts chunk units to biome pixels. For example, biome data 128 pixels wide with
        // sizeReal 64 gives 2, so position 20 samples pixel 40.
        float biomScale = (float)biomData.GetLength(0) / sizeReal;
        float cellSize = (sizeReal - 1f) / resoulution;
        float halfCell = cellSize * 0.5f;
        RandomNumbers.RandomNumbersGenerator random = RandomNumbers.RNG.GetRandom(index.GetHashCode());
        for (int x = 0; x < resoulution; x++)
        {
            for (int y = 0; y < resoulution; y++)
            {
                Structures.Type type = probability.GetRandom(random);
                if (type == Structures.Type.NONE)
                {
                    continue;
                }
                Vector2 position = new Vector2(
                    x * cellSize + halfCell + random.Range(-halfCell, halfCell) * gridPosRandom,
                    y * cellSize + halfCell + random.Range(-halfCell, halfCell) * gridPosRandom);
                WorldGenerator.Vector2i pixel = WorldGenerator.Vector2i.RoundVec2(position * biomScale);
                int maxPixel = biomData.GetLength(0) - 1;
                // Both pixel coordinates are clamped to the last index along dimension 0, so
                // biomData is treated as square.
                WorldGenerator.PixelColorsProvider.PixelType pixelType = WorldGenerator.PixelColorsProvider.ColorToPixelType(biomData[Mathf.Min(maxPixel, pixel.x), Mathf.Min(maxPixel, pixel.y)]);
                StructureSupervisor.StructureToPlace toPlace = supervisor.GetRandomStructureOfType(pixelType, type, random);
                StructureInfo info = toPlace.structureInfo;
                if (info != null)
                {
                    list.Add(new StructureInstanceData(info.structName, position, toPlace.offset, info.GetRandomRotation(random), pixelType, info.GetScale(random), false, null));
                }
            }
        }
    }
}
