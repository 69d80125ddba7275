// The mob counterpart of StructureGenerator: gets a chunk's mob data from the world's mob provider
// (the kept list, else a newly generated one), places a mob object for each on the terrain while the
// chunk is near enough, and passes the chunk's LOD and collider state on to the mobs it owns.
using System.Collections.Generic;
using Mobs;
using UnityEngine;

public class MobGenerator
{
    private List<MobInstanceData> chunkMobs;
    // The mob placed for each data entry of this chunk.
    private Dictionary<MobInstanceData, Mob> placedMobs;
    // The mobs this chunk holds now: those it placed and those handed to it.
    private List<Mob> ownedMobs;

    private ChunkInitDTO dto;
    private ChunkIndex index;
    private Chunk chunk;
    private int currentLod;
    private bool colliderEnabled;

    public MobGenerator(MonoBehaviour coroutineProvider, ChunkIndex index, ChunkInitDTO dto)
    {
        chunk = coroutineProvider.GetComponent<Chunk>();
        this.dto = dto;
        this.index = index;
        placedMobs = new Dictionary<MobInstanceData, Mob>();
        ownedMobs = new List<Mob>();
    }

    public void UpdateMobs(ChunkData data, int lod)
    {
        currentLod = lod;
        if (dto.mobProvider == null || dto.mobSpawner == null)
            return;

        if (chunkMobs == null)
        {
            chunkMobs = dto.mobProvider.GetMobsForIndex(index);
            if (chunkMobs.Count == 0)
                chunkMobs = dto.mobProvider.GetOrCreateMobsForData(index, data.colors, dto.dataSize);
        }

        if (lod <= Mob.MAX_VISIBLE_LOD)
        {
            foreach (MobInstanceData mobData in chunkMobs)
            {
                if (!placedMobs.ContainsKey(mobData))
                    CreateMob(mobData, data.points, lod);
            }
        }

        ownedMobs.RemoveAll(mob => mob == null);
        foreach (Mob mob in ownedMobs)
        {
            mob.LoadLod(lod);
            PutOnTerrain(mob.transform, data.points);
        }
    }

    private void CreateMob(MobInstanceData mobData, float[,] points, int lod)
    {
        Mob mob = dto.mobSpawner.GetMobToPlace(mobData.mobName);
        placedMobs[mobData] = mob;
        if (mob == null)
            return;

        Vector2 smallerPosition;
        Vector3 worldPosition;
        chunk.GetPositionsFromGrid(points.GetLength(0), mobData.placePosition, out smallerPosition, out worldPosition);
        mob.transform.position = worldPosition + mobData.positionOffset;
        mob.transform.rotation = Quaternion.Euler(0f, mobData.yRot, 0f);

        RegisterMobToChunk(mob.gameObject);
        PutOnTerrain(mob.transform, points);
        mob.Init(mobData, lod, index);
    }

    // Stands a mob of this chunk on the terrain of the lod's points, as structures are placed again
    // for each lod: one placed on a coarser lod would be under the finer ground.
    private void PutOnTerrain(Transform mob, float[,] points)
    {
        int length = points.GetLength(0);
        Vector2 at = index.RealPositionToGrid(mob.position, dto.sizeOfChunk, length);
        if (mob.parent == chunk.transform && at.x >= 0 && at.y >= 0 && at.x < length - 1 && at.y < length - 1)
        {
            float y;
            chunk.GetTriangleHit(points, at).Raycast(new Ray(mob.position.WithY(0f), Vector3.up), out y);
            mob.position = mob.position.WithY(y);
        }
    }

    // Makes the chunk hold the object: it becomes the chunk's child, and a mob leaves the chunk
    // that held it before and takes this chunk's LOD and collider state.
    public void RegisterMobToChunk(GameObject mobObject)
    {
        mobObject.transform.SetParent(chunk.transform, true);
        Mob mob = mobObject.GetComponent<Mob>();
        if (mob == null)
            return;
        if (mob.mobGenerator != null && mob.mobGenerator != this)
            mob.mobGenerator.ownedMobs.Remove(mob);
        mob.mobGenerator = this;
        if (!ownedMobs.Contains(mob))
            ownedMobs.Add(mob);
        mob.OnChunkColliderEnable(colliderEnabled);
        mob.LoadLod(currentLod);
    }

    // The mob is kept elsewhere from now on, so the chunk's list no longer places it again.
    public void ForgetMob(Mob mob)
    {
        if (chunkMobs != null)
            chunkMobs.Remove(mob.runtimeData);
    }

    public void OnChunkColliderEnable(bool enable)
    {
        colliderEnabled = enable;
        ownedMobs.RemoveAll(mob => mob == null);
        foreach (Mob mob in ownedMobs)
        {
            mob.OnChunkColliderEnable(enable);
        }
    }
}
