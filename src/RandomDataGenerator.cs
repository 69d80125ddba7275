/*
 * Builds chunk heights procedurally from layered Perlin noise, with no source texture. This makes
 * it a stand-alone ChunkDataProvider whose colours come entirely from the base class.
 */
using UnityEngine;
using WorldGenerator;

public class RandomDataGenerator : ChunkDataProvider
{
    public override void Init(InitializationProviderData data)
    {
        base.Init(data);
    }

    public override float[,] GetPointsPositions(int size, ChunkIndex index, float sizeStep, float scale, int lod, out Vector2i texturePos)
    {
        // No texture is sampled here, so callers get the default position.
        texturePos = default(Vector2i);
        float[,] heights = new float[size, size];
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                // The chunk stride is size - 1, so neighbouring chunks share an edge column; with
                // size 33, x = 32 of chunk 0 and x = 0 of chunk 1 both give 16 * sizeStep.
                float posX = (x + index.x * size - (size / 2) - index.x) * sizeStep;
                float posY = (y + index.z * size - (size / 2) - index.z) * sizeStep;

                float first = Mathf.PerlinNoise(posX / 2 + 100000, posY / 2 + 100000);
                float second = Mathf.PerlinNoise(posX * 2 + 100000, posY * 2 + 100000);
                float third = Mathf.PerlinNoise(posX + 100000, posY + 100000);
                // Peaks above 0.75 are replaced with a tripled, higher-frequency sample (0 to 3),
                // which gives rougher high ground.
                if (third > 0.75f)
                {
                    third = Mathf.PerlinNoise(posX * 3 + 100000, posY * 3 + 100000) * 3;
                }

                float six = Mathf.PerlinNoise(posX / 100 + 100000, posY / 100 + 100000) * 1000;

                float five = Mathf.PerlinNoise(posX / 50 + 100000, posY / 50 + 100000);
                // Broad low-frequency layers: six raises terrain by up to 1000, while five lowers
                // it by up to 2500 where its sample exceeds 0.5 and by up to 1500 elsewhere.
                five *= (five > 0.5f ? 2500 : 1500);

                heights[x, y] = (first + second + third) * scale + six - five;
            }
        }

        return heights;
    }

    public override Color[,] GetPointsColor(ChunkIndex index, int size, int lod)
    {
        return base.GetPointsColor(index, size, lod);
    }
}
