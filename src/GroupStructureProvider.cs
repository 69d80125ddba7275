/*
 * Fills a chunk with structure groups. Init builds a reusable pool of square rects, one per
 * requested item in each size class, plus a container the size of a chunk. For a chunk with no
 * saved structures, the rects are given random positions in the container, and each rect that is
 * kept gets a grassland group of its size class placed at its centre. The list is saved on every
 * call, whether it was loaded or newly made.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupStructureProvider : StructureDataProvider
{
    public List<int> numberOfItemsForSize = new List<int> { 10, 3, 2 };
    private List<IndexedRect> toRandomize = new List<IndexedRect>();
    private Rect rectContainer;

    public override void Init(StructureDataKeeper dataKeeper, StructureSupervisor supervisor)
    {
        base.Init(dataKeeper, supervisor);
        // The list position is the size class. With the default {10, 3, 2}, this makes 10 rects of
        // class 0, 3 of class 1 and 2 of class 2, 15 in all.
        int sizeIndex = 0;
        foreach (int count in numberOfItemsForSize)
        {
            float size = WorldSupervisor.instance.GetWorldConfig().GetRectSizeOfClass((SizeClass)sizeIndex);
            for (int i = 0; i < count; i++)
            {
                IndexedRect rect = new IndexedRect(sizeIndex, new Rect(0f, 0f, size, size));
                toRandomize.Add(rect);
            }
            sizeIndex++;
        }
        rectContainer = new Rect(0f, 0f, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
    }

    public override List<StructureInstanceData> GetStructuresForIndex(ChunkIndex index)
    {
        return dataKeeper.LoadStructuresForIndex(index);
    }

    public override List<StructureInstanceData> GetOrCreateStructuresForData(ChunkIndex index, Color[,] biomData, int sizeReal)
    {
        List<StructureInstanceData> structures = GetStructuresForIndex(index);
        if (structures == null || structures.Count == 0)
        {
            if (structures == null)
            {
                structures = new List<StructureInstanceData>();
            }
            OrganizeStructuresToPlace(structures, biomData, sizeReal);
        }
        dataKeeper.SaveStructuresForIndex(structures, index, false);
        return structures;
    }

    private List<StructureInstanceData> OrganizeStructuresToPlace(List<StructureInstanceData> list, Color[,] biomData, int sizeReal)
    {
        RectRandomizer.RandomizeRectPositions(rectContainer, toRandomize);
        // The same rect objects are reused for every chunk, and the randomizer gives them new
        // positions on each call.
        foreach (IndexedRect indexedRect in toRandomize)
        {
            if (indexedRect.toRemove)
            {
                continue;
            }
            float biomScale = (float)biomData.GetLength(0) / sizeReal;
            // The rect's y is negated in place before its centre is read, so the group is spawned
            // at the mirrored y.
            indexedRect.rect.y = -indexedRect.rect.y;
            // The biome type is always GRASSLAND. biomData only provides the scale that is passed
            // to the group.
            StructureGroup group = supervisor.GetRandomGroup(WorldGenerator.PixelColorsProvider.PixelType.GRASSLAND, (SizeClass)indexedRect.index);
            if (group != null)
            {
                group.AddDataToSpawn(list, indexedRect.rect.center, biomScale, 0f);
            }
        }
        return list;
    }
}
