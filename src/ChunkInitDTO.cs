using Mobs;
using UnityEngine;

/// <summary>
/// data object that is used to hold behaviour objects that are used 
/// by chunk creator to create chunks based on heightmap. This object
/// is static and created only once.
/// </summary>
public struct ChunkInitDTO {

	// data size is the size of heightmap every chunk holds
	public int dataSize;
	// size of chunk 
	public int sizeOfChunk;
	// the step in unity coordinate system that needs to be taken between two value in heightmap
	public float stepSize;

	// scale is the height of the mountain in unity coordinate system
	public float scale;
	// the depth of carved river part
	public float riverDepth;
	// the depth of carved lake part
	public float lakeDepth;
	public float oceanPerlinScale;
	public float oceanHardOffset;

	public float positionScale {
		get {
			return scale / dataSize;
		}
	}
	// chunkCreator object
	public ChunkCreator chunkCreator;
	// meshcreator object
	public MeshCreator meshCreator;
	// chunkDataProvider object
	public ChunkDataProvider provider;
	// structureDataProvider object
	public StructureDataProvider structureProvider;
	// structureSpawnerObject
	public StructureSupervisor structureSpawner;
	// mobDataProvider object
	public MobDataProvider mobProvider;
	// mobSpawner object
	public MobsSupervisor mobSpawner;

	public BiomMaterials biomMaterials;

	public float oceanHeight;
	public SectorKeeper sectorKeeper;
	public Material material;
}
