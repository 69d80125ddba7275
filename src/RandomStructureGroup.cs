/*
 * A structure group asset that lays its members out at random inside its footprint once, when Init
 * runs. Init stops before building any layout if structuresUsed and numberOfElements differ in
 * length. Otherwise it seeds randomGen from this object's hash and builds whatToSpawn.
 * AddDataToSpawn then copies that layout into chunk data at each requested position.
 */
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;
using RandomNumbers;

[CreateAssetMenu(fileName = "RandomStructureGroup", menuName = "World/RandomStructureGroup", order =3)]
public class RandomStructureGroup : StructureGroup
{
    /// <summary>
    /// Each entry is how many copies of the structure at the same index in structuresUsed to place.
    /// </summary>
    public List<int> numberOfElements;
    public List<StucturePositioning> whatToSpawn;
    RandomNumbersGenerator randomGen;

    public override void Init()
    {
        base.Init();
        if(structuresUsed.Count != numberOfElements.Count)
        {
            Debug.LogError("Invalid sizes");
            return;
        }

        randomGen = RNG.GetRandom(GetHashCode());
        CreateSpawningPositions();
    }

    void CreateSpawningPositions()
    {
        List<IndexedRect> rects = new List<IndexedRect>();
        whatToSpawn = new List<StucturePositioning>();
        int index = 0;
        foreach(int number in numberOfElements)
        {
            for (int i = 0; i < number; i++)
            {
                // Adds one bounding rect per copy, tagged with its structure index. For counts [2,
                // 1] the rects have indices 0, 0 and 1.
                rects.Add(new IndexedRect(index, structuresUsed[index].boundingBox));
            }
            index++;
        }

        Rect areaToPlace = new Rect(0, 0, size.x, size.z);
        RectRandomizer.RandomizeRectPositions(areaToPlace, rects);
        foreach(IndexedRect rect in rects)
        {
            // Only rects not flagged toRemove are kept. Each kept rect's center becomes an offset,
            // and one rotation is appended for it.
            if (!rect.toRemove)
            {
                whatToSpawn.Add(new StucturePositioning(rect.rect.center, rect.index));
                yRotations.Add(structuresUsed[rect.index].GetRandomRotation(randomGen));
            }
        }
    }

    public override void AddDataToSpawn(List<StructureInstanceData> list, Vector2 structurePosition, float resize, float yRot)
    {
        foreach(StucturePositioning pos in whatToSpawn)
        {
            // The resize scales the sum of offset and position. For offset (2,3), position (10,0)
            // and resize 2 the result is (24,6). Rotation and scale are drawn again from randomGen
            // on every call.
            list.Add(new StructureInstanceData(structuresUsed[pos.index].structName, (pos.offset + structurePosition)*resize,Vector3.zero, structuresUsed[pos.index].GetRandomRotation(randomGen), allowedBioms, structuresUsed[pos.index].GetScale(randomGen)));
        }
    }



    
}
