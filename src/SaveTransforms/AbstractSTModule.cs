// Keeps the objects of one kind (their SaveTransforms register here) chunk by chunk: a chunk's
// objects are written as one JSON list of settings under the chunk's key, and spawned again from it
// when the chunk is loaded. Subclasses say where the JSON is kept and how an index is read back;
// Save and Spawn may add their own values.
using System;
using System.Collections.Generic;
using Common.Model;
using Common.Utils;
using UnityEngine;

public abstract class AbstractSTModule : ScriptableObject
{
    public const string INDEX_X = "IndexX";
    public const string INDEX_Y = "IndexY";
    public const string INDEX_Z = "IndexZ";

    public const string PREFAB_NAME = "PrefabName";

    public const string POSITION_X = "PositionX";
    public const string POSITION_Y = "PositionY";
    public const string POSITION_Z = "PositionZ";

    public const string ROTATION_X = "RotationX";
    public const string ROTATION_Y = "RotationY";
    public const string ROTATION_Z = "RotationZ";
    public const string ROTATION_W = "RotationW";

    public const string SCALE_X = "ScaleX";
    public const string SCALE_Y = "ScaleY";
    public const string SCALE_Z = "ScaleZ";

    public Transform transformsParent;

    [NonSerialized] public AbstractSaveTransformManager stManager;

    [NonSerialized] private List<AbstractSaveTransform> registered = new List<AbstractSaveTransform>();
    // Keys of the chunks whose saved objects were spawned in this session.
    [NonSerialized] private HashSet<string> loadedChunks = new HashSet<string>();

    protected abstract IVector3Index GetIndex(Settings settings);

    protected abstract string GetJSON(string key);

    protected abstract void SaveJSON(string key, string json);

    public void Init(AbstractSaveTransformManager manager)
    {
        stManager = manager;
        registered = new List<AbstractSaveTransform>();
        loadedChunks = new HashSet<string>();
    }

    public void Register(AbstractSaveTransform saveTransform)
    {
        if (!registered.Contains(saveTransform))
        {
            registered.Add(saveTransform);
        }
    }

    public void Unregister(AbstractSaveTransform saveTransform)
    {
        registered.Remove(saveTransform);
    }

    public virtual Settings Save(AbstractSaveTransform saveTransform)
    {
        Settings settings = new Settings();
        IVector3Index index = saveTransform.chunkIndex;
        settings.SetInt(INDEX_X, index.GetX());
        settings.SetInt(INDEX_Y, index.GetY());
        settings.SetInt(INDEX_Z, index.GetZ());

        settings.SetString(PREFAB_NAME, saveTransform.PrefabName);

        Transform t = saveTransform.transform;
        settings.SetFloat(POSITION_X, t.position.x);
        settings.SetFloat(POSITION_Y, t.position.y);
        settings.SetFloat(POSITION_Z, t.position.z);

        settings.SetFloat(ROTATION_X, t.rotation.x);
        settings.SetFloat(ROTATION_Y, t.rotation.y);
        settings.SetFloat(ROTATION_Z, t.rotation.z);
        settings.SetFloat(ROTATION_W, t.rotation.w);

        settings.SetFloat(SCALE_X, t.localScale.x);
        settings.SetFloat(SCALE_Y, t.localScale.y);
        settings.SetFloat(SCALE_Z, t.localScale.z);
        return settings;
    }

    // Makes the saved object again from its prefab, posed and parented, and leaves it to the
    // manager to activate once its chunk exists. Null when no prefab has the saved name.
    public virtual GameObject Spawn(Settings settings)
    {
        string prefabName = GetName(settings);
        if (!stManager.ContainsPrefabFor(prefabName))
        {
            Debug.LogError("No save-transform prefab named " + prefabName);
            return null;
        }
        GameObject go = Instantiate(stManager.GetPrefab(prefabName));

        TransformData transformData = GetTransform(settings);
        go.transform.localScale = transformData.scale;
        go.transform.rotation = transformData.rotation;
        go.transform.position = transformData.position;
        go.transform.SetParent(transformsParent, true);

        stManager.EnqueueToActivate(go);
        return go;
    }

    public string GetName(Settings settings)
    {
        return settings.GetString(PREFAB_NAME);
    }

    public TransformData GetTransform(Settings settings)
    {
        return new TransformData
        {
            position = new Vector3(settings.GetFloat(POSITION_X), settings.GetFloat(POSITION_Y), settings.GetFloat(POSITION_Z)),
            rotation = new Quaternion(settings.GetFloat(ROTATION_X), settings.GetFloat(ROTATION_Y), settings.GetFloat(ROTATION_Z), settings.GetFloat(ROTATION_W, 1f)),
            scale = new Vector3(settings.GetFloat(SCALE_X, 1f), settings.GetFloat(SCALE_Y, 1f), settings.GetFloat(SCALE_Z, 1f))
        };
    }

    // Writes every chunk that was loaded or now holds an object. A chunk that holds an object but
    // was never loaded is loaded first, so its saved objects are kept.
    public void SaveAll()
    {
        var byChunk = new Dictionary<string, List<AbstractSaveTransform>>();
        var indices = new Dictionary<string, IVector3Index>();
        foreach (AbstractSaveTransform saveTransform in registered.ToArray())
        {
            if (saveTransform == null)
            {
                continue;
            }
            IVector3Index index = saveTransform.chunkIndex;
            string key = GetChunkKey(index);
            if (!byChunk.ContainsKey(key))
            {
                byChunk[key] = new List<AbstractSaveTransform>();
                indices[key] = index;
            }
            byChunk[key].Add(saveTransform);
        }
        foreach (var pair in indices)
        {
            if (!loadedChunks.Contains(pair.Key))
            {
                LoadChunk(pair.Value);
            }
        }
        foreach (string key in loadedChunks)
        {
            WriteChunk(key, byChunk.ContainsKey(key) ? byChunk[key] : new List<AbstractSaveTransform>());
        }
    }

    public void SaveChunk(IVector3Index index)
    {
        string key = GetChunkKey(index);
        if (!loadedChunks.Contains(key))
        {
            return;
        }
        WriteChunk(key, GetRegisteredIn(index));
    }

    // Spawns the chunk's saved objects once per session.
    public void LoadChunk(IVector3Index index)
    {
        string key = GetChunkKey(index);
        if (loadedChunks.Contains(key))
        {
            return;
        }
        loadedChunks.Add(key);
        string json = GetJSON(key);
        if (string.IsNullOrEmpty(json))
        {
            return;
        }
        SavedChunk saved = JSONHelper.Deserialize<SavedChunk>(json);
        if (saved == null || saved.objects == null)
        {
            return;
        }
        foreach (SerializableSettings serializable in saved.objects)
        {
            Spawn(Settings.FromSerializableSettings(serializable));
        }
    }

    // Saves the chunk, then removes its objects from the scene until it is loaded again.
    public void UnloadChunk(IVector3Index index)
    {
        string key = GetChunkKey(index);
        if (!loadedChunks.Contains(key))
        {
            return;
        }
        List<AbstractSaveTransform> inChunk = GetRegisteredIn(index);
        WriteChunk(key, inChunk);
        foreach (AbstractSaveTransform saveTransform in inChunk)
        {
            registered.Remove(saveTransform);
            Destroy(saveTransform.gameObject);
        }
        loadedChunks.Remove(key);
    }

    // Removes every object of this module from the scene; what was saved stays saved.
    public void DeleteAll()
    {
        foreach (AbstractSaveTransform saveTransform in registered.ToArray())
        {
            if (saveTransform != null)
            {
                Destroy(saveTransform.gameObject);
            }
        }
        registered.Clear();
        loadedChunks.Clear();
    }

    private List<AbstractSaveTransform> GetRegisteredIn(IVector3Index index)
    {
        registered.RemoveAll(saveTransform => saveTransform == null);
        return registered.FindAll(saveTransform => saveTransform.chunkIndex.IsEqual(index));
    }

    private void WriteChunk(string key, List<AbstractSaveTransform> saveTransforms)
    {
        SavedChunk saved = new SavedChunk();
        foreach (AbstractSaveTransform saveTransform in saveTransforms)
        {
            saved.objects.Add(Save(saveTransform).ToSerializableSettings());
        }
        SaveJSON(key, JSONHelper.ToJSON(saved, 0, false));
    }

    protected string GetChunkKey(IVector3Index index)
    {
        return string.Format("savetransforms.{0}.{1}_{2}_{3}", GetType().Name, index.GetX(), index.GetY(), index.GetZ());
    }

    [Serializable]
    public class SavedChunk
    {
        public List<SerializableSettings> objects = new List<SerializableSettings>();
    }
}
