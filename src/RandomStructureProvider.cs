/*
 * Supplies the structure list for a world chunk. It returns saved data unless nothing is saved,
 * the list is empty, or the data keeper asks for a fresh roll. In those cases it generates
 * structures, saves them and marks the chunk as randomized. Generation seeds one generator from
 * the chunk index and passes it to the supervisor as well. Count, positions, structure choice,
 * rotation and scale therefore all come from the same sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using RandomNumbers;
using WorldGenerator;
public class RandomStructureProvider : StructureDataProvider
{
    public int randMin;
    public int randMax;

    public override void Init(StructureDataKeeper dataKeeper, StructureSupervisor supervisor)
    {
        base.Init(dataKeeper, supervisor);
    }
    public override List<StructureInstanceData> GetOrCreateStructuresForData(ChunkIndex index, Color[,] biomData, int sizeReal)
    {
        List<StructureInstanceData> list = GetStructuresForIndex(index);
        // When saved data is used as is, nothing is written back.
        if (list == null || list.Count == 0 || dataKeeper.ShouldRandomize(index))
        {
            if (list == null)
            {
                list = new List<StructureInstanceData>();
            }
            RandomizeStrutures(index, list, biomData, sizeReal);
            dataKeeper.SaveStructuresForIndex(list, index);
            dataKeeper.SetRandomized(index);
        }
        return list;

    }

    public override List<StructureInstanceData> GetStructuresForIndex(ChunkIndex index)
    {
        return dataKeeper.LoadStructuresForIndex(index);
    }
    void RandomizeStrutures(ChunkIndex index, List<StructureInstanceData> list, Color[,] biomData, int sizeReal)
    {
        // The ratio maps chunk positions onto the biome grid. A 32-cell grid over a 128-unit chunk
        // gives 0.25, so position (80, 40) samples cell (20, 10).
        float realToBiom = (float)biomData.GetLength(0) / (float)sizeReal;
        RandomNumbersGenerator random = RNG.GetRandom(index.GetHashCode());
        int randNumber = random.Range(randMin, randMax);
        Dictionary<string, int> countByName = new Dictionary<string, int>();
        for (int i = 0; i < randNumber; i++)
        {
            // Positions run from 0 to sizeReal minus 2 on each axis.
            Vector2 pos = new Vector2(random.Range(0f, sizeReal - 2f), random.Range(0f, sizeReal - 2f));
            Vector2i biomPos = Vector2i.RoundVec2(pos * realToBiom);
            // Both indices are clamped using the grid's first dimension.
            PixelColorsProvider.PixelType pix = PixelColorsProvider.ColorToPixelType(biomData[Mathf.Min(biomData.GetLength(0) - 1, biomPos.x), Mathf.Min(biomData.GetLength(0) - 1, biomPos.y)]);

            StructureSupervisor.StructureToPlace toPlace = supervisor.GetRandomStructure(pix, random);
            StructureInfo info = toPlace.structureInfo;
            if (info != null)
            {
                // With a limitPerChunk of 1, a second pick of the same name is skipped and that
                // attempt is not retried.
                if (countByName.ContainsKey(info.structName) && countByName[info.structName] >= info.limitPerChunk)
                {
                    continue;
                }
                list.Add(new StructureInstanceData(info.structName, pos, toPlace.offset, info.GetRandomRotation(random), pix, info.GetScale(random)));
                countByName.AddToValueOrCreate(info.structName);
            }
        }
    }
}
