/*
 * Turns a chunk's structure instance data into spawned objects, places them on the terrain and
 * tracks the regions they reshape. Spawned objects are keyed by the data item's hash code. The
 * data list is fetched from the provider only on the first UpdateStructures call, so that call
 * must come before structures are added or removed. UpdateStructures starts a coroutine that
 * creates, shows or hides objects by LOD, spreading the work across frames, then applies affected
 * regions and may trigger regeneration. Every add or remove forces the chunk's data to be saved
 * through the provider.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Menu;
using UnityEngine;
using WorldGenerator;

namespace Structures {
	public class StructureGenerator {

		public int numberOfStructuresPerFrame = 5;

		/// <summary>
		/// Shared by all generators and created on first access; records chunks where an update
		/// pass placed at least one structure.
		/// </summary>
		private static HashSet<ChunkIndex> _placingDone;
		public static HashSet<ChunkIndex> placingDone {
			get {
				if (_placingDone == null) {
					_placingDone = new HashSet<ChunkIndex>();
				}
				return _placingDone;
			}
		}

		public static bool IsPlacingDone(ChunkIndex index) {
			return placingDone.Contains(index);
		}

		public Dictionary<int, BasicStructure> structures;
		List<StructureInstanceData> chunkStructures;

		Dictionary<StructureInstanceData, AffectedRegion> structureAffectedRects;

		ChunkInitDTO dto;
		ChunkIndex index;
		Chunk chunk;
		MonoBehaviour coroutineProvider;
		public StructureGenerator(MonoBehaviour coroutineProvider, ChunkIndex index, ChunkInitDTO dto) {
			this.coroutineProvider = coroutineProvider;
			chunk = coroutineProvider.GetComponent<Chunk>();
			this.dto = dto;
			this.index = index;

			CheckRam();
			structures = new Dictionary<int, BasicStructure>();
		}

		public void CheckRam() {
			// systemMemorySize is in megabytes, so machines under about 2 GB spawn one structure
			// per frame.
			if (SystemInfo.systemMemorySize < 2000) {
				numberOfStructuresPerFrame = 1;
			}
		}

		public void UpdateStructures(ChunkData data ,int lod) {
			if (chunkStructures == null) {				
				// Fetched once per generator; later calls reuse the list and only rerun the
				// placement coroutine.
				chunkStructures = dto.structureProvider.GetOrCreateStructuresForData(index,data.colors, dto.dataSize);
				GetStructureAffectedVertices();
			}
			
			coroutineProvider.StartCoroutine(UpdateStructuresCoroutine(data,lod));
		}

		public void ApplyStructureData() {
			// Every region with a set position is still passed to the sector keeper; the flag only
			// records whether any of them asked for a refresh.
			foreach (var pair in structureAffectedRects) {
				if (!pair.Value.wasPosSet) {
					continue;
				}
				var neededRefresh = dto.sectorKeeper.UseAffectedRegion(index, pair.Value);
				if (!chunk.needsToRegenerate) {
					if (neededRefresh) {
						chunk.needsToRegenerate = true;
					}
				}
			}
		}

		public void AddStructure(AffectedRegion region,Bounds bounds, bool remove, params StructureInstanceData[] instanceData) {
			// Removal collects items whose spawned bounds intersect and items whose place position
			// lies inside the region. An item caught by both is listed twice, which does no harm
			// because List.Remove and the ContainsKey check allow missing entries.
			if (remove) {
				List<StructureInstanceData> toRemove = new List<StructureInstanceData>();
				foreach (var item in chunkStructures) {
					if (structures.ContainsKey(item.GetHashCode())) {
						var obj = structures[item.GetHashCode()];
						if (obj.bounds.Intersects(bounds)) {
							toRemove.Add(item);
						}
					}
				}
				foreach (var item in chunkStructures) {
					if (region.region.Contains(item.placePosition)) {
						toRemove.Add(item);
					}
				}
				RemoveStructures(toRemove);
			}
			// Tracks only the first data item's region, and only if that item reports affected
			// positions.
			if (instanceData[0].GetStructureAffectedPositions().HasValue)
				structureAffectedRects.AddOrReplace(instanceData[0], region);
			chunkStructures.AddRange(instanceData);
			dto.structureProvider.SaveStructureKeeper(index);
		}

		//remove structures intersecting the bounds or placed inside the region
		public void RemoveStructures(AffectedRegion region,Bounds bounds) {			
			List<StructureInstanceData> toRemove = new List<StructureInstanceData>();
			foreach (var item in chunkStructures) {
				if (structures.ContainsKey(item.GetHashCode())) {
					var obj = structures[item.GetHashCode()];
					if (obj.bounds.Intersects(bounds)) {
						toRemove.Add(item);
					}
				}
			}
			foreach (var item in chunkStructures) {
				if (region.region.Contains(item.placePosition)) {
					toRemove.Add(item);
				}
			}
			RemoveStructures(toRemove);
			
		}

		private void RemoveStructures(List<StructureInstanceData> toRemove) {			
			toRemove.ForEach( (item) => {
				chunkStructures.Remove(item);
				if (structures.ContainsKey(item.GetHashCode())) {
					if (structures[item.GetHashCode()] != null) {
						MonoBehaviour.Destroy(structures[item.GetHashCode()].gameObject);
					}
					structures.Remove(item.GetHashCode());
				}
			});
		}

		public void RemoveStructure(StructureInstanceData toRemove) {
			chunkStructures.Remove(toRemove);
			if (structures.ContainsKey(toRemove.GetHashCode())) {				
				if (structures[toRemove.GetHashCode()] != null) {
					MonoBehaviour.Destroy(structures[toRemove.GetHashCode()].gameObject);
				}
				structures.Remove(toRemove.GetHashCode());
			}
			dto.structureProvider.SaveStructureKeeper(index);
		}

		public void ForcePlaceStructure(StructureInstanceData structureData) {
			var data = chunk.GetOrCreateChunkData();
			// Short-circuit: CreateStructure runs only for data with no spawned object, so
			// structures already spawned are not moved again; creation uses LOD 0.
			if (!structures.ContainsKey(structureData.GetHashCode()) && CreateStructure(structureData,0) != null) {
				structures[structureData.GetHashCode()].gameObject.SetActive(true);
				structures[structureData.GetHashCode()].LoadLod(0);
				PlaceStructure(structures[structureData.GetHashCode()], data.points, structureData.placePosition, structureData.positionOffset, structureData.scale);
			}
			WorldSupervisor.instance.sectorKeeper.SaveHeightMap();
		}
		public void ForcePlaceStructure(List<StructureInstanceData> structureDatas) {
			var data = chunk.GetOrCreateChunkData();
			foreach (var structureData in structureDatas) {
				if (!structures.ContainsKey(structureData.GetHashCode()) && CreateStructure(structureData, 0) != null) {
					structures[structureData.GetHashCode()].gameObject.SetActive(true);
					structures[structureData.GetHashCode()].LoadLod(0);
					PlaceStructure(structures[structureData.GetHashCode()], data.points, structureData.placePosition, structureData.positionOffset, structureData.scale);
				}
			}
			WorldSupervisor.instance.sectorKeeper.SaveHeightMap();
		}

		public bool DoesRegionContainsStructures(Bounds bounds, string owner) {
			foreach (var structureData in chunkStructures) {
				// owner must not be null here; only structures with a matching owner and a spawned
				// object are tested.
				if (!string.IsNullOrEmpty(structureData.owner) && owner.Equals(structureData.owner)) {
					if (structures.ContainsKey(structureData.GetHashCode())) {
						var obj = structures[structureData.GetHashCode()];
						if (obj.bounds.Intersects(bounds)) {
							return true;
						}
					}
				}
			}
			return false;
		}

		public IEnumerator UpdateStructuresCoroutine(ChunkData data ,int lod) {
			if (chunkStructures != null) {
				bool wasChanged = false;
				
				
				for (int i = 0; i < chunkStructures.Count; i++) {

					// Beyond LOD 3 structures are hidden, not destroyed, so they are reused when
					// the chunk comes closer again.
					if (lod > 3) {
						if (structures.ContainsKey(chunkStructures[i].GetHashCode())) {
							structures[chunkStructures[i].GetHashCode()].gameObject.SetActive(false);
						}
						continue;
					}

					if (!structures.ContainsKey(chunkStructures[i].GetHashCode()) && CreateStructure(chunkStructures[i],lod) == null) {
						continue;
					}
					structures[chunkStructures[i].GetHashCode()].gameObject.SetActive(true);
					structures[chunkStructures[i].GetHashCode()].LoadLod(lod);
					PlaceStructure(structures[chunkStructures[i].GetHashCode()],data.points,
					chunkStructures[i].placePosition,chunkStructures[i].positionOffset,chunkStructures[i].scale);
					wasChanged = true;
					// The frame break is based on the loop index and counts skipped items too:
					// with 5 per frame it yields after indices 4, 9, 14 and so on.
					if (i % numberOfStructuresPerFrame == numberOfStructuresPerFrame - 1) {
						yield return new WaitForEndOfFrame();
					}
				}
				// Marks the chunk done only when at least one structure was placed, so a chunk
				// hidden at high LOD or with no spawnable data stays unmarked.
				if (wasChanged) {
					placingDone.Add(index);
				}
				ApplyStructureData();
				if (chunk.needsToRegenerate) {
					chunk.StartCoroutine(chunk.Regenerate());
				}
			}
		}

		private void PlaceStructure(BasicStructure obj, float[,] values, Vector2 placePos, Vector3 offset, Vector3 scale) {
			Vector2 smallerPosition = Vector2.zero;
			Vector3 worldPosition = Vector3.zero;
			obj.gameObject.transform.SetParent(chunk.transform);
			chunk.GetPositionsFromGrid(values.GetLength(0), placePos, out smallerPosition, out worldPosition);
			// The offset shifts only the world position; the terrain triangle is still chosen from
			// the unshifted grid position.
			PlaceStructureOnTerrain(obj, values, smallerPosition, worldPosition + offset, scale);
		}

		private void PlaceStructureOnTerrain(BasicStructure obj, float[,] values, Vector2 smallerPosition, Vector3 worldPosition, Vector3 scale) {
			// A negative grid coordinate returns early, leaving the object parented but not
			// positioned.
			if (smallerPosition.x < 0 || smallerPosition.y < 0) {
			return;
			}

			var plane = chunk.GetTriangleHit(values, smallerPosition);
			float y = 0;
			if (obj.runtimeData.yPosition == null) {
				// The distance along the upward ray is used as the height. Unity's Plane.Raycast
				// still reports a negative distance when the plane lies below, and its return
				// value is not checked here. A stored yPosition overrides this.
				plane.Raycast(new Ray(worldPosition, Vector3.up), out y);
			} else {
				y = obj.runtimeData.yPosition.Value;
			}
			// Records the final height on the structure's tracked region.
			if (structureAffectedRects.ContainsKey(obj.runtimeData)) {
				structureAffectedRects[obj.runtimeData].posY = y;
			}
			obj.Place(index,worldPosition.WithY(y), false, plane, scale);
			
		}



		private BasicStructure CreateStructure(StructureInstanceData data, int lod) {
			var obj = dto.structureSpawner.GetStructureToPlace(data.prefabID);

			if (obj == null) {
			return null;
			}

			obj.Init(data, lod);

			if (data.hasPlaceable) {
				IngamePlaceableStructure placeable;
				var placeableObj = Manager.Get<PlaceableManager>().GetByName(data.ingamePlaceableName);

				// The growing type is tested first, so it wins for any object that matches both
				// checks.
				if (placeableObj is GrowingResourceGenerator) {
					placeable = obj.gameObject.AddComponent<IngameFarmingField>();
				} else if (placeableObj is ResourceGeneratingPlaceable) {
					placeable = obj.gameObject.AddComponent<IngameResourceGeneratingStructure>();
				} else {
					placeable = obj.gameObject.AddComponent<IngamePlaceableStructure>();
				}
				
				placeable.OnPlaced(data.ingamePlaceableName, data.isCenter);
			}
			structures[data.GetHashCode()] = obj;
			return obj;
		}
		public void GetStructureAffectedVertices() {
			if (chunkStructures == null) {
				return;
			}
			// Rebuilt from scratch; Dictionary.Add throws if two data items compare equal.
			structureAffectedRects = new Dictionary<StructureInstanceData, AffectedRegion>();
			foreach (var structure in chunkStructures) {
				var pos = structure.GetStructureAffectedPositions();
				if (pos.HasValue) {
					var affected = new AffectedRegion(structure, pos.Value);
					structureAffectedRects.Add(structure, affected);
				}
			}
		}
	}
}
