// Runs the save-transform modules: saves, loads and removes their objects for the whole world or
// chunk by chunk as chunks spawn and despawn, and keeps spawned objects inactive until their chunk
// exists. The prefabs the modules spawn from are found by name.
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

public abstract class AbstractSaveTransformManager : Manager
{
    public AbstractSTModule[] modules = new AbstractSTModule[0];
    public List<GameObject> prefabs = new List<GameObject>();

    public List<GameObject> toActivate = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();
        foreach (AbstractSTModule module in modules)
        {
            module.Init(this);
        }
    }

    protected virtual void Update()
    {
        if (toActivate.Count > 0)
        {
            TryActivate();
        }
    }

    public void SaveAll()
    {
        foreach (AbstractSTModule module in modules)
        {
            module.SaveAll();
        }
    }

    // Loads the saved objects of the chunks that already exist; later chunks load as they spawn.
    public void LoadAll()
    {
        if (WorldSupervisor.instance == null || WorldSupervisor.instance.chunkCreator == null
            || WorldSupervisor.instance.chunkCreator.chunkIndexToChunk == null)
        {
            return;
        }
        foreach (ChunkIndex index in new List<ChunkIndex>(WorldSupervisor.instance.chunkCreator.chunkIndexToChunk.Keys))
        {
            foreach (AbstractSTModule module in modules)
            {
                module.LoadChunk(index);
            }
        }
    }

    public void DeleteAll()
    {
        foreach (AbstractSTModule module in modules)
        {
            module.DeleteAll();
        }
        toActivate.Clear();
    }

    public void ChunkSpawned(Chunk chunk)
    {
        foreach (AbstractSTModule module in modules)
        {
            module.LoadChunk(chunk.GetIndex());
        }
        TryActivate();
    }

    public void ChunkDespawned(Chunk chunk)
    {
        foreach (AbstractSTModule module in modules)
        {
            module.UnloadChunk(chunk.GetIndex());
        }
        WorldPlayerPrefs.get.Save();
    }

    protected virtual void TryActivate()
    {
        toActivate.RemoveAll(go => go == null);
        foreach (GameObject go in toActivate)
        {
            go.SetActive(true);
        }
        toActivate.Clear();
    }

    // The object waits, inactive, until TryActivate finds its chunk.
    public void EnqueueToActivate(GameObject go)
    {
        go.SetActive(false);
        toActivate.Add(go);
    }

    public bool ContainsPrefabFor(string prefabName)
    {
        return GetPrefab(prefabName) != null;
    }

    public GameObject GetPrefab(string prefabName)
    {
        return prefabs.Find(prefab => prefab != null && prefab.name == prefabName);
    }
}
