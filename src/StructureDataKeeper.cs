/*
 * Caches structure instance lists per chunk and stores them as JSON text files. A chunk's list is
 * built on first request: from the player's save folder if a file exists, otherwise from a bundled
 * Resources asset filed under the game name. Edits replace or extend the cached list and mark the
 * chunk dirty. SaveChunk then writes only the structures flagged shouldSave, and SaveToFile runs
 * that over every cached chunk. Sets of randomized chunks and chunks loaded from file are kept in
 * memory next to the cache.
 */
using Common.Managers;
using Common.Utils;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

//data holder for saving and for saving chunk efficiently
public class StructureDataKeeper {
	/// <summary>
	/// One list per chunk; once present, the same list object is handed out, and both callers and
	/// the append path change it in place.
	/// </summary>
	Dictionary<ChunkIndex, List<StructureInstanceData>> _loadedData;
	Dictionary<ChunkIndex, bool> dirty;

	private HashSet<ChunkIndex> loadedFromFile = new HashSet<ChunkIndex>();

	private HashSet<ChunkIndex> wasRandomized = new HashSet<ChunkIndex>();

	public StructureDataKeeper() {
		_loadedData = new Dictionary<ChunkIndex, List<StructureInstanceData>>();
		dirty = new Dictionary<ChunkIndex, bool>();
	}

	/// <summary>
	/// LoadFromFile always stores a list under the key, even an empty one, so the final lookup
	/// cannot miss. The Resources fallback fills that same stored list, so a save file with zero
	/// entries also falls through to Resources.
	/// </summary>
	private List<StructureInstanceData> GetIndexStructures(ChunkIndex chunkIndex) {
		if (!_loadedData.ContainsKey(chunkIndex)) {
			var structures = LoadFromFile(chunkIndex);
			if (structures.Count == 0 ) {
				LoadFromResources(chunkIndex, structures);
			}
		}
		return _loadedData[chunkIndex];
	}

	private void SetIndexStructures(List<StructureInstanceData> structures, ChunkIndex index, bool append = false) {		
		List<StructureInstanceData> saveToData = null;
		if (append) {
			// Goes through the cache, so the existing list is extended in place after it is loaded
			// from disk or Resources if needed.
			saveToData = LoadStructuresForIndex(index);
			saveToData.AddRange(structures);			
		} else {
			saveToData = structures;
		}
		_loadedData[index] = saveToData;
	}
	public void SetAsDirty(ChunkIndex index) {		
		dirty[index] = true;
	}

	public void SaveStructuresForIndex(List<StructureInstanceData> structures, ChunkIndex index, bool append = false) {
		SetIndexStructures(structures, index, append);
		SetAsDirty(index);
		// Writes every dirty cached chunk, not only this one.
		SaveToFile();
	}

	public List<StructureInstanceData> LoadStructuresForIndex(ChunkIndex index) {
		return GetIndexStructures(index);
	}

	public void SetRandomized(ChunkIndex index) {
		wasRandomized.Add(index);
	}

	public void DebugPrintRandomized() {
		Debug.LogError(wasRandomized.Count);
		foreach (var item in wasRandomized) {
			Debug.LogError(item);
		}
	}

	public bool Randomized(ChunkIndex index) {		
		return wasRandomized.Contains(index);
	}

	/// <summary>
	/// True only for chunks read from the save folder; a Resources fallback does not count.
	/// </summary>
	public bool Loaded(ChunkIndex index) {
		return loadedFromFile.Contains(index);
	}

	public bool ShouldRandomize(ChunkIndex index) {
		return !Randomized(index);
	}

	//saving

	public string GetResourcesStructureFolder() {
		return string.Format("{0}/Resources/Data/SavedWorld/{1}/", Application.dataPath, Manager.Get<ConnectionInfoManager>().gameName);
	}

	public string GetStructureFolder() {
		return string.Format("{0}/Structures/",Application.persistentDataPath);
	}
	private void CheckAndCreateFolder() {
		if (!Directory.Exists(GetStructureFolder())) {
			Directory.CreateDirectory(GetStructureFolder());
		}
	}

	public string GetFileNameNoTxt(ChunkIndex index) {
		return string.Format("{0}_structures_{1}",index,WorldSupervisor.instance.worldName);
	}

	public string GetFileName(ChunkIndex index) {
		return string.Format("{0}_structures_{1}.txt",index, WorldSupervisor.instance.worldName);
	}
	private string GetResourcesPath(ChunkIndex index) {
		return string.Format("Data/SavedWorld/{0}/{1}", Manager.Get<ConnectionInfoManager>().gameName,GetFileNameNoTxt(index));
	}
	private string GetFilePath(ChunkIndex index) {
		return string.Format("{0}{1}", GetStructureFolder(), GetFileName(index));
	}

	public void LoadFromResources(ChunkIndex index, List<StructureInstanceData> outData) {

		var resourceFile = Resources.Load<TextAsset>(GetResourcesPath(index));
		if (resourceFile == null ) {
			return;
		}
		var dataLoaded = JSONHelper.FromJson<StructureInstanceData>(resourceFile.text);
		outData.AddRange(dataLoaded);
	}
	public List<StructureInstanceData> LoadFromFile(ChunkIndex index) {		
		if (File.Exists(GetFilePath(index))) {
			var json = File.ReadAllText(GetFilePath(index));
			var data = JSONHelper.FromJson<StructureInstanceData>(json);
			_loadedData[index] = new List<StructureInstanceData>(data);
			loadedFromFile.Add(index);
			Debug.LogFormat("Loaded {0} from file at {1} chunk",_loadedData[index].Count, index);
		}
		else {
			_loadedData[index] = new List<StructureInstanceData>();
		}

		return _loadedData[index];
	}

	public void SaveChunk(ChunkIndex index, bool force) {
		string path = GetStructureFolder();
		if (ToggleEditorSaving.resourceSaving) {
			path = GetResourcesStructureFolder();
		}

		// Force bypasses the dirty flag. The flag is cleared before the write is queued, so
		// repeated calls with no new edits do nothing.
		bool needsToSave = force || (dirty.ContainsKey(index) && dirty[index]);
		if (needsToSave && _loadedData.ContainsKey(index)) {
			dirty[index] = false;
			var structuresToSave = _loadedData[index].FindAll((StructureInstanceData structure) => { return structure.shouldSave; });
			// An empty result is still written when forced or when a file already exists, so a
			// chunk whose saved structures were all removed gets its old file overwritten with an
			// empty array. Example: a dirty chunk with 3 cached structures, 1 flagged shouldSave,
			// writes one element.
			if (structuresToSave.Count > 0 || force || File.Exists(path + GetFileName(index))) {
                Debug.Log("AsyncFileSave:" + path);
				AsyncFileSave.SaveTextFile(new SaveFileInfo(path, GetFileName(index), JSONHelper.ToJson(structuresToSave.ToArray())));
            }
		}
	}

	public void SaveToFile() {
		foreach (KeyValuePair<ChunkIndex,List<StructureInstanceData>> instance in _loadedData) {
			SaveChunk(instance.Key, false);
		}
	}
}
