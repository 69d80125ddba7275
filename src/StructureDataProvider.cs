/*
 * Base class for sources of per-chunk structure lists: the defaults return new empty lists, and
 * placement status comes from the shared StructureGenerator registry. Init must supply the keeper
 * before any save call.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.Managers;
using WorldGenerator;

public abstract class StructureDataProvider {
	protected StructureDataKeeper dataKeeper;
	protected StructureSupervisor supervisor;

	protected StructureDataProvider() {

	}
	public virtual void Init(StructureDataKeeper dataKeeper, StructureSupervisor supervisor) {
		this.dataKeeper = dataKeeper;
		this.supervisor = supervisor;
	}

	public virtual List<StructureInstanceData> GetStructuresForIndex(ChunkIndex index) {
		return new List<StructureInstanceData>();
	}
	public virtual List<StructureInstanceData> GetOrCreateStructuresForData(ChunkIndex index, Color[,] biomData,int sizeReal) {
		return new List<StructureInstanceData>();
	}

	public virtual bool WasPlaced(ChunkIndex index) {
		return Structures.StructureGenerator.IsPlacingDone(index);
	}

	public void SaveStructureKeeper(ChunkIndex index) {
		dataKeeper.SetAsDirty(index);
		dataKeeper.SaveChunk(index, true);
		
	}

	/// <summary>
	/// Each distinct index in the input is saved once; each save marks the chunk dirty and forces a
	/// write even if nothing is flagged to save.
	/// </summary>
	public void SaveStructureKeeper(List<ChunkIndex> indexesToSave) {
		HashSet<ChunkIndex> indexesSaved = new HashSet<ChunkIndex>();
		foreach (var index in indexesToSave) {
			if (!indexesSaved.Contains(index)) {
				SaveStructureKeeper(index);				
				indexesSaved.Add(index);
			}
		}
	}
}
