// Builds terrain grid meshes as plain data (MeshInformation), so it may run off the main thread.
// A grid of n x n heights spans sizeOfChunk, centred on the chunk: point (i, j) stands at
// (i * step - size / 2, heights[i, j], j * step - size / 2). Each cell is split along a diagonal that
// alternates with the cell's parity, as Chunk.GetTriangleType reads it, and its triangles go to the
// submesh of the cell's colour. Triangles face up.
using System.Collections.Generic;
using UnityEngine;

public class MeshCreator : MonoBehaviour
{
    public MeshInformation GetStandardGridMesh(int sizeOfChunk, float[,] heights, Color[,] colors, ShadingType shading)
    {
        return CreateGridMesh(sizeOfChunk, heights, colors, shading, true);
    }

    // A plain grid: shared vertices, every cell split the same way.
    public MeshInformation GetStandardClassicalGridMesh(int sizeOfChunk, float[,] heights, Color[,] colors)
    {
        return CreateGridMesh(sizeOfChunk, heights, colors, ShadingType.Basic, false);
    }

    private MeshInformation CreateGridMesh(int sizeOfChunk, float[,] heights, Color[,] colors, ShadingType shading, bool alternate)
    {
        int length = heights.GetLength(0);
        float step = (float)sizeOfChunk / (length - 1);
        float half = sizeOfChunk / 2f;
        bool shared = shading != ShadingType.Full;

        List<Vector3> vertices = new List<Vector3>();
        Dictionary<Color, List<int>> subtris = new Dictionary<Color, List<int>>();
        Dictionary<Color, float> minVertices = new Dictionary<Color, float>();

        if (shared)
        {
            for (int j = 0; j < length; j++)
            {
                for (int i = 0; i < length; i++)
                {
                    vertices.Add(GridPoint(heights, i, j, step, half));
                }
            }
        }

        for (int i = 0; i < length - 1; i++)
        {
            for (int j = 0; j < length - 1; j++)
            {
                Color color = colors[i, j];
                List<int> tris;
                if (!subtris.TryGetValue(color, out tris))
                {
                    tris = new List<int>();
                    subtris.Add(color, tris);
                    minVertices.Add(color, float.MaxValue);
                }

                float cellMin = Mathf.Min(Mathf.Min(heights[i, j], heights[i + 1, j]), Mathf.Min(heights[i, j + 1], heights[i + 1, j + 1]));
                if (cellMin < minVertices[color])
                {
                    minVertices[color] = cellMin;
                }

                bool sameParity = !alternate || (i % 2) == (j % 2);
                if (sameParity)
                {
                    // diagonal from (i, j) to (i + 1, j + 1)
                    AddTriangle(vertices, tris, heights, step, half, length, shared, i, j, i + 1, j + 1, i + 1, j);
                    AddTriangle(vertices, tris, heights, step, half, length, shared, i + 1, j + 1, i, j, i, j + 1);
                }
                else
                {
                    // diagonal from (i + 1, j) to (i, j + 1)
                    AddTriangle(vertices, tris, heights, step, half, length, shared, i, j, i, j + 1, i + 1, j);
                    AddTriangle(vertices, tris, heights, step, half, length, shared, i + 1, j + 1, i + 1, j, i, j + 1);
                }
            }
        }

        return new MeshInformation(vertices, subtris, minVertices, shading);
    }

    private static void AddTriangle(List<Vector3> vertices, List<int> tris, float[,] heights, float step, float half, int length, bool shared,
        int i0, int j0, int i1, int j1, int i2, int j2)
    {
        if (shared)
        {
            tris.Add(j0 * length + i0);
            tris.Add(j1 * length + i1);
            tris.Add(j2 * length + i2);
            return;
        }
        tris.Add(vertices.Count);
        vertices.Add(GridPoint(heights, i0, j0, step, half));
        tris.Add(vertices.Count);
        vertices.Add(GridPoint(heights, i1, j1, step, half));
        tris.Add(vertices.Count);
        vertices.Add(GridPoint(heights, i2, j2, step, half));
    }

    private static Vector3 GridPoint(float[,] heights, int i, int j, float step, float half)
    {
        return new Vector3(i * step - half, heights[i, j], j * step - half);
    }
}
