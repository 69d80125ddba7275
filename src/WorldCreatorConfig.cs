// The settings of one world: its name and start, the size of its map texture, chunks and height
// data per chunk, the terrain's height scale, the ocean floor, how chunks stream around the player
// and the main resources the world's HUD counts.
using System;
using Equipment;
using UnityEngine;

[CreateAssetMenu(fileName = "WorldConfig", menuName = "World/WorldCreatorConfig", order = 1)]
public class WorldCreatorConfig : ScriptableObject
{
    public string worldName;
    public Vector3 playerStartingPosition;
    // the district the player starts in, and owns from the start
    public int startingPolygonId;

    // side of the sector's textures, in pixels
    public int sizeOfTexture = 1024;
    // side of a chunk, in world units
    public int sizeOfChunk = 32;
    // height samples along a chunk's side; neighbouring chunks share their border samples
    public int dataSize = 17;
    // world height of a height map value of 1
    public float scaleY = 60f;
    // highest world height objects may be lifted to
    public float limitHeight = 100f;

    public float riverDepth = 0.5f;
    public float lakeDepth = 1f;
    public float oceanHardOffset = 2f;
    public float oceanPerlinScale = 4f;
    public float oceanHeight = 0.5f;

    // chunk streaming: ranges in chunks
    public Chunk chunk;
    public int spawningRange = 4;
    public int chunksPerFrame = 2;
    public float chunkLoopTimer = 1f;
    public float colliderChunkDisance = 2f;
    public float lodPow = 1f;
    public float lodDiff = 3f;

    public Material lightMaterial;
    public Item[] mainResources;

    // side of a square rect (in world units) for each SizeClass, smallest first
    public float[] sizeClassRects = new float[] { 4f, 8f, 12f };

    public float GetRectSizeOfClass(SizeClass sizeClass)
    {
        int index = Mathf.Clamp((int)sizeClass, 0, sizeClassRects.Length - 1);
        return sizeClassRects[index];
    }

    // The smallest class whose rect holds the given one; the biggest class when none does.
    public SizeClass GetSizeClassFromRect(Rect rect)
    {
        float side = Mathf.Max(rect.width, rect.height);
        SizeClass[] classes = (SizeClass[])Enum.GetValues(typeof(SizeClass));
        foreach (SizeClass sizeClass in classes)
        {
            if (side <= GetRectSizeOfClass(sizeClass))
            {
                return sizeClass;
            }
        }
        return classes[classes.Length - 1];
    }
}
