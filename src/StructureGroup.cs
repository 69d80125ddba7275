/*
 * Defines a structure asset made of several member structures laid out around a shared center. The
 * lists structuresUsed, positionsFromCenter, yRotations and scales are read by the same index, so
 * each needs at least as many entries as structuresUsed. AddDataToSpawn emits unsaved spawn data
 * and SpawnToParent builds child objects under a parent. Place turns a player placement into saved
 * data spread over whichever chunks the members land in, then spawns them chunk by chunk in a
 * coroutine.
 */
using Common.Managers;
using Menu;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;

[CreateAssetMenu(fileName = "StructureGroup", menuName = "World/StructureGroup", order = 1)]
public class StructureGroup : BaseStructure {
	
	public SizeClass sizeClass;
	public PixelColorsProvider.PixelType allowedBioms;
	public List<StructureInfo> structuresUsed;
	public List<Vector2> positionsFromCenter;
	public List<float> yRotations;
	public List<Vector3> scales;

	public virtual void Init() {		
		// The footprint uses size.x and size.z, the horizontal extent.
		sizeClass = WorldSupervisor.instance.GetWorldConfig().GetSizeClassFromRect(new Rect(0, 0, size.x, size.z));				
	}

	public virtual void AddDataToSpawn(List<StructureInstanceData> list, Vector2 structurePosition,float resize, float yRot) {
		for (int i = 0; i < structuresUsed.Count; i++) {
			// The offset is added before scaling, so resize also scales the spacing: position
			// (10,4), offset (2,-1) and resize 0.5 give (6,1.5).
			var posInGrid = (structurePosition + positionsFromCenter[i]) * resize;
			list.Add(new StructureInstanceData(structuresUsed[i].structName, posInGrid,
					Vector3.zero, yRotations[i],
					allowedBioms, scales[i], false, null));
		}
	}

	public override string GetStructureName(int index) {
		return structuresUsed[index].structName;
	}

	public override List<GameObject> SpawnToParent(Transform parent, Vector3 offset) {
		List<GameObject> result = new List<GameObject>();
		for (int i = 0; i < structuresUsed.Count; i++) {
			var obj = Instantiate(structuresUsed[i].prefab);
			var structure = obj.GetComponent<BasicStructure>();
			obj.transform.SetParent(parent);
			obj.transform.localPosition = (new Vector3(positionsFromCenter[i].x,0,positionsFromCenter[i].y)).DiffEveryAxis(parent.localScale) - offset;
			// Applied in world space after the local position is set, shifting the object by its
			// own ground offset.
			obj.transform.position -= structure.GetGroundPositionDiff();
			obj.transform.eulerAngles = new Vector3(0,yRotations[i],0);
			obj.transform.localScale = scales[i].DiffEveryAxis(parent.localScale);
			result.Add(obj);
		}
		return result;
	}
	//Placing
	public override Vector3 GetSize() {		
		return size;
	}

	//this method activates furniture placing mode
	public override void OnEnablePlacing(PlaceableObject placeable, bool constructionSite = true, bool spawningObject = false, bool pickup = false) {
		StructurePlacerModule.ActivateMode(this, new FurniturePlacingModuleStartData {
		        placeable = placeable,
		        constructionSite = constructionSite,
		        isSpawningObject = spawningObject,
		        pickedUp = pickup
		});
	}
	//this method handles the object's placement
	public override void Place(ChunkIndex chunkIndex, Vector2 pos, Vector3 offset, float yRot, PixelColorsProvider.PixelType biom, Vector3 scale, bool shouldSave = false, string owner = null, string placeableName = null, int buildNumber = -1) {
		Manager.Get<PlaceableManager>().ObjectSpawned(this);
		Manager.Get<StatsManager>().PassivePlaceablePlaced();
        Bounds bounds = new Bounds();
		bounds.size = GetSize();		
		List<StructureInstanceData> toAdd = new List<StructureInstanceData>();
		List<ChunkIndex> listOfChunks = new List<ChunkIndex>();
		//computing the center position from the object grid
		int chunkSize = WorldSupervisor.instance.GetWorldConfig().sizeOfChunk;
		int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize;
		// Members can fall into neighbouring chunks. The group center is therefore moved to world
		// space, and below, each member's chunk and grid position are worked out from its own
		// world position.
		var center = chunkIndex.GridPositionToRealPosition(pos, chunkSize, dataSize - 1);
		//creating the data of each single object and adding it to the respective list
		for (int i = 0; i < structuresUsed.Count; i++) {
			var newPos = center.Add(positionsFromCenter[i].x,0 , positionsFromCenter[i].y);
			var index = ChunkIndex.GetFromPosition(newPos, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
			var posInGrid = index.RealPositionToGrid(newPos, chunkSize, dataSize);
			var data = new StructureInstanceData(GetStructureName(i), posInGrid, Vector3.zero, yRotations[i], biom, scales[i], true, owner);
			data.hasPlaceable = true;
			data.ingamePlaceableName = placeableName;
			data.buildNumber = buildNumber;
			data.animateOnShow = true;
			// Case-insensitive substring match: only members whose name contains the placeable's
			// name are marked as center, and none are when placeableName is null.
			if(placeableName != null && GetStructureName(i).ToLower().Contains(placeableName.ToLower()))
			{
				data.isCenter = true;
			}
			listOfChunks.Add(index);
			toAdd.Add(data);
		}
		
		// Uses the first member, so structuresUsed must not be empty. The whole list is recorded
		// on the first member's chunk generator with remove set, which first clears structures
		// whose spawned bounds intersect the group's bounds.
		var region = new AffectedRegion(toAdd[0], new Rect(0, 0, 0, 0));
		WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[listOfChunks[0]].structureGenerator.AddStructure(region, bounds, true, toAdd.ToArray());
		WorldSupervisor.instance.chunkCreator.StartCoroutine(PlaceCoroutine(listOfChunks, toAdd));
	}

	IEnumerator PlaceCoroutine(List<ChunkIndex> listOfChunks, List<StructureInstanceData> elementsToAdd) {
		Dictionary<ChunkIndex, List<StructureInstanceData>> data = new Dictionary<ChunkIndex, List<StructureInstanceData>>();
		for (int i = 0; i < listOfChunks.Count; i++) {
			
			// Groups the data by chunk and keeps the original order within each chunk.
			if (!data.ContainsKey(listOfChunks[i])) {
				data[listOfChunks[i]] = new List<StructureInstanceData>();
			}
			data[listOfChunks[i]].Add(elementsToAdd[i]);
			
		}
		foreach (var pair in data) {
			var chunk = WorldSupervisor.instance.chunkCreator.TryToGetChunk(pair.Key);
			chunk.structureGenerator.ForcePlaceStructure(pair.Value);
			// Force-places one chunk per frame to spread the spawning cost.
			yield return null;
		}
	}
}
