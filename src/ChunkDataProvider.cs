/*
 * Builds the height and colour grids of a terrain chunk: GetChunkData joins GetPointsPositions and
 * GetPointsColor into one ChunkData. The base versions return zero-filled grids and a default
 * texture position, to be overridden. ChunkData's static helpers shrink square grids by sampling
 * at a fixed stride, always pinning the last sample to the source's last row and column.
 * GetOceanFloor gives a Perlin-noise depth below zero from the world position of a grid point.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Utils;
using Equipment;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using WorldGenerator;

public class InitializationProviderData
{
	
}

/// <summary>
/// One chunk's height grid, colour grid and the texture position it was read from.
/// </summary>
public class ChunkData
{
	public float[,] points;
	public Color[,] colors;
	public Vector2i texturePos;
	
	public ChunkData(float[,] points, Color[,] colors, Vector2i texturePos)
	{
		this.points = points;
		this.colors = colors;
		this.texturePos = texturePos;
	}

	/// <summary>
	/// Creates a sizeOfData x sizeOfData array sampled from the provided square data
	/// </summary>
	public static Color[] GetSmallerData(int sizeOfData, Color[] bigger)
	{
		Color[] smaller = new Color[sizeOfData * sizeOfData];
		var colors = GetSmallerDataFlat(sizeOfData, bigger);
		// Flattens row by row, keeping the flipped layout of GetSmallerDataFlat.
		for (int k = 0; k < sizeOfData; k++)
		{
			
			for (int j = 0; j < sizeOfData; j++)
			{
				smaller[k * sizeOfData + j] = colors[k, j];
			}
		}

		return smaller;
	}

	public static Color[,] GetSmallerDataFlat(int sizeOfData, Color[] bigger)
	{
		// The source is a flat square; its side is the floored square root, so any extra entries
		// are ignored.
		int currentSize = Mathf.FloorToInt(Mathf.Sqrt(bigger.Length));
		Color[,] smaller = new Color[sizeOfData, sizeOfData];
		// The stride rounds up. A side of 17 shrunk to 5 gives step 4 and samples 0, 4, 8, 12,
		// then 16 for the last.
		var step = Mathf.CeilToInt((float) currentSize / sizeOfData);
		for (int k = 0; k < sizeOfData; k++)
		{
			var sourceK = currentSize - 1;
			if (k != sizeOfData - 1)
			{
				sourceK = k * step;
			}
			for (int j = 0; j < sizeOfData; j++)
			{
				var sourceJ = currentSize - 1;
				if (j != sizeOfData - 1)
				{
					sourceJ = j * step;
				}
				// k walks source columns and j source rows, and row k is written to sizeOfData - k
				// - 1. The result is transposed and flipped vertically compared with the source.
				smaller[sizeOfData - k - 1, j] = bigger[sourceJ * currentSize + sourceK];
			}
		}

		return smaller;
	}
	
	/// <summary>
	/// Keeps the axes as they are. GetLength(0) is used for both, so the grid is taken as square:
	/// 33 shrunk to 9 samples 0, 4 … 28, then 32.
	/// </summary>
	public static float[,] GetSmallerData(int sizeOfData, float[,] bigger)
	{
		var step = Mathf.CeilToInt((float) bigger.GetLength(0) / sizeOfData);
		float[,] smaller = new float[sizeOfData, sizeOfData];
		int currentMax = bigger.GetLength(0) - 1;
		for (int x = 0; x < sizeOfData; x++)
		{
			var sourceX = currentMax;
			if (x != sizeOfData - 1)
			{
				sourceX = x * step;
			}
			for (int y = 0; y < sizeOfData; y++)
			{
				var sourceY = currentMax;
				if (y != sizeOfData - 1)
				{
					sourceY = y * step;
				}
				smaller[x, y] = bigger[sourceX, sourceY];
			}
		}

		return smaller;
	}
}

public class ChunkDataProvider : MonoBehaviour
{
	public virtual void Init(InitializationProviderData data)
	{
		
	}

	public virtual ChunkData GetChunkData(ChunkIndex index, int size, float sizeStep, float scale, int lod, out Vector2i texturePos)
	{
		return new ChunkData
			(GetPointsPositions(size, index, sizeStep, scale, lod, out texturePos), 
				GetPointsColor(index, size, lod), texturePos);
	}
	
	public virtual float GetOceanFloor(ChunkIndex index, float perlinScale, float hardOffset, int size, float sizeStep, int x, int y)
	{
		Vector3 bottomLeft = index.GetBottomLeftPosition(size);
		var worldX = bottomLeft.x + x * sizeStep;
		var worldZ = bottomLeft.z + y * sizeStep;
		// PerlinNoise mostly returns 0 to 1 and is sampled at 1/50 of world scale. With
		// perlinScale 4 and hardOffset 2, the floor lies between about -2 and -6.
		return -Mathf.PerlinNoise(worldX / 50f, worldZ / 50f) * perlinScale - hardOffset;
	}

	public virtual float[,] GetPointsPositions(int size, ChunkIndex index, float sizeStep, float scale, int lod, out Vector2i texturePos)
	{
		texturePos = default(Vector2i);
		return new float[size, size];
	}
	
	public virtual Color[,] GetPointsColor(ChunkIndex index, int size, int lod)
	{
		return new Color[size, size];
	}

	/// <summary>
	/// One zero grid per size, shared by every caller, so writing into one changes it for all later
	/// users.
	/// </summary>
	private static Dictionary<int, float[,]> defaultPoints = new Dictionary<int, float[,]>();
	private static Dictionary<int, Color[,]> defaultColors = new Dictionary<int, Color[,]>();
	static float[,] GetDefaultPoints(int size)
	{
		if (!defaultPoints.ContainsKey(size))
		{
			defaultPoints[size] = new float[size, size];
		}
		return defaultPoints[size];
	}
	static Color[,] GetDefaultColor(int size)
	{
		if (!defaultColors.ContainsKey(size))
		{
			defaultColors[size] = new Color[size, size];
		}
		return defaultColors[size];
	}
}
