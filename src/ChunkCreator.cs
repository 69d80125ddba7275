/*
 * Streams terrain chunks in and out around followedObject. Init stores the providers and config,
 * builds the parent object and lookup collections, and returns the ChunkInitDTO that every chunk
 * is generated with. Update does nothing until StartSpawning is called. After that, each frame
 * queues missing indexes around the object and creates a bounded number of chunks. When the object
 * has crossed a chunk, chunks were created or chunkLoopTimer has elapsed, it re-checks every
 * spawned chunk: far ones are marked for removal, colliders are switched, and LOD changes are
 * queued for a coroutine that applies them one per frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CustomExtension;
using UnityEngine;
using WorldGenerator;
using Debug = UnityEngine.Debug;

public class ChunkCreator : MonoBehaviour
{

    /// <summary>
    /// Filled lazily by instance with the first ChunkCreator found in the scene.
    /// </summary>
    private ChunkCreator _instance;
    public ChunkCreator instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ChunkCreator>();
            }
            return _instance;
        }
    }

    private bool startedSpawning;
    /// <summary>
    /// Index of the chunk the followed object currently stands in, recomputed on every read.
    /// </summary>
    private ChunkIndex currentObjectIndex
    {
        get
        {
            return ChunkIndex.GetFromPosition(followedObject.transform.position, worldConfig.sizeOfChunk);
        }
    }

    public GameObject polePrefab;
    public GameObject ropePrefab;
    public int numberOfPolesPerChunkBorder = 3;
    public GameObject followedObject;
    private ChunkIndex lastPlayerIndex;
    public bool changeColor;
    /// <summary>
    /// Number of chunks actually created by the last SpawnNewChunks call; a non-zero value forces a
    /// re-check of all chunks in Update.
    /// </summary>
    private int createdChunksThisFrame = 1;
    public Material mainChunkMaterial;
    private MeshCreator meshCreator;

    /// <summary>
    /// Both maps hold the same keys: CreateChunk adds to each and RemoveUnneeded removes from each,
    /// so lookups through either agree.
    /// </summary>
    public Dictionary<ChunkIndex, Transform> spawnedChunks;
    public Dictionary<ChunkIndex, Chunk> chunkIndexToChunk;
    private GameObject chunkParent;
    public WorldCreatorConfig worldConfig;
    private ChunkDataProvider dataProvider;
    private StructureDataProvider structuresProvider;
    private StructureSupervisor structureSupervisor;
    
    private Mobs.MobDataProvider mobsProvider;
    private MobsSupervisor mobSupervisor;
    private ChunkInitDTO chunkInit;
    private BiomMaterials biomMaterialsProvider;
    private SectorKeeper sectorKeeper;
    /// <summary>
    /// Indexes marked by DestroyFarAway during a pass; RemoveUnneeded destroys them later in the
    /// same Update.
    /// </summary>
    private HashSet<ChunkIndex> toRemove = new HashSet<ChunkIndex>();
    /// <summary>
    /// Pending LOD changes in insertion order, keyed by the (index, lod) pair itself. Because the
    /// struct compares its fields, queuing the same pair again adds no duplicate, while a new level
    /// for the same chunk adds a second entry that is applied after the first.
    /// </summary>
    private OrderedDictionary toChangeLod = new OrderedDictionary();
    private float lastChunkLoopTime;
    /// <summary>
    /// Measured in chunk widths, like every distance from CalculateChunkDistance.
    /// </summary>
    private float despawnDistance;
    /// <summary>
    /// Mirrors the contents of indexesQueue, so AddNewIndexes can skip already queued indexes
    /// without scanning the queue.
    /// </summary>
    private HashSet<ChunkIndex> indexesAtStack;


    /// <summary>
    /// Can be called again: the previous parent object is destroyed together with the chunks under
    /// it, and all collections are recreated before the new DTO is built.
    /// </summary>
    public ChunkInitDTO Init(ChunkDataProvider dataProvider, StructureDataProvider structuresProvider , StructureSupervisor structureSupervisor,
         BiomMaterials biomMaterials, SectorKeeper sectorKeeper, WorldCreatorConfig config,
        Mobs.MobDataProvider mobsProvider, MobsSupervisor mobSupervisor)
    {
        if (chunkParent)
        {
            Destroy(chunkParent);
        }
        this.dataProvider = dataProvider;
        this.biomMaterialsProvider = biomMaterials;
        this.structureSupervisor = structureSupervisor;
        this.sectorKeeper = sectorKeeper;
        this.structuresProvider = structuresProvider;
        
        worldConfig = config;
        this.mobsProvider = mobsProvider;
        this.mobSupervisor = mobSupervisor;
        

        // Must run before InitFromObject, which copies meshCreator into the DTO.
        GetReadyForSpawning();
        
        
        return InitFromObject();
    }

    public void StartSpawning()
    {
        startedSpawning = true;
    }
    

    private Queue<ChunkIndex> indexesQueue;
    public class UpdatedEndedArgs : System.EventArgs{
        public long generationMiliseconds;
        public long destructionMiliseconds;
        public UpdatedEndedArgs(long generationTime, long destructionTime)
        {
            this.generationMiliseconds = generationTime;
            this.destructionMiliseconds = destructionTime;
        }
    }

    private ChunkInitDTO InitFromObject()
    {
        // spawningRange plus a margin, in chunk widths. With spawningRange 3, a chunk is marked
        // only once its centre is more than 4.1 chunk widths away.
        despawnDistance = worldConfig.spawningRange + 1.1f;

        chunkInit = new ChunkInitDTO()
        {
            chunkCreator = this,
            dataSize =  worldConfig.dataSize,
            sizeOfChunk =  worldConfig.sizeOfChunk,
            stepSize = 0.1f,
            scale =  worldConfig.scaleY,
            meshCreator =  meshCreator,
            provider = dataProvider,
            structureProvider = structuresProvider,
            structureSpawner = structureSupervisor,
            mobProvider =  mobsProvider,
            mobSpawner =  mobSupervisor,
            material =  mainChunkMaterial,
            biomMaterials = biomMaterialsProvider,
            riverDepth = worldConfig.riverDepth,
            lakeDepth =  worldConfig.lakeDepth,
            sectorKeeper = sectorKeeper,
            
            oceanHardOffset = worldConfig.oceanHardOffset,
            oceanPerlinScale = worldConfig.oceanPerlinScale,
            oceanHeight = worldConfig.oceanHeight,
        };

        return chunkInit;
    }

    private void GetReadyForSpawning()
    {
        chunkParent = CreateParent();
        spawnedChunks = new Dictionary<ChunkIndex, Transform>();
        chunkIndexToChunk = new Dictionary<ChunkIndex, Chunk>();
        indexesAtStack = new HashSet<ChunkIndex>();
        indexesQueue = new Queue<ChunkIndex>();
        meshCreator = GetComponent<MeshCreator>();
    }


    private void Update()
    {
        if (!startedSpawning)
        {
            return;
        }
        AddNewIndexes();
        SpawnNewChunks();
        // A null lastPlayerIndex, as on the first pass, never equals the current index, so the
        // first spawning frame always runs the loop.
        if (HaveObjectChangedChunk() || createdChunksThisFrame > 0 || Time.time - lastChunkLoopTime > worldConfig.chunkLoopTimer)
        {
            lastChunkLoopTime = Time.time;
            AllChunkLoop();   
            // Saved after the loop, so the next frame compares against the chunk the object was in
            // at this check.
            lastPlayerIndex = currentObjectIndex;
        }
        // Runs every frame but only has work after an AllChunkLoop has marked chunks.
        RemoveUnneeded();
        

    }
    /// <summary>
    /// Compares the followed object's current chunk with the one saved by the last AllChunkLoop.
    /// </summary>
    private bool HaveObjectChangedChunk()
    {
        return ! ChunkIndex.GetFromPosition(followedObject.transform.position,  worldConfig.sizeOfChunk).Equals(lastPlayerIndex);
    }
    
    

    private void AllChunkLoop()
    {
        // The object's height is dropped; chunk positions are used as they are.
        var playerPos = followedObject.transform.position.WithY(0);
        
        foreach (var chunkT in spawnedChunks)
        {
            var chunk = chunkT.Value.GetComponent<Chunk>();
            var distanceToChunk = CalculateChunkDistance(chunkT.Value.position, playerPos);
            // Marking only adds to toRemove, so the dictionary being enumerated is not changed
            // during the loop; the actual removal waits for RemoveUnneeded.
            DestroyFarAway(chunkT.Key, distanceToChunk);
            if (!toRemove.Contains(chunkT.Key))
            {
                ActivateCollidersOnNear(chunk, distanceToChunk);
            
                // A change is queued only when the level differs from the chunk's current one.
                var lodNumber = GetLodNumber(distanceToChunk);
                if (lodNumber != chunk.currentLodNumber)
                {
                    var chunkLod = new ChunkIndexLod(chunk.index, lodNumber);
                    toChangeLod[chunkLod] = chunkLod;
                }
               
            }
        }
        

        // Each pass starts a new coroutine over the shared toChangeLod.
        StartCoroutine(ChangeLodLoop());
      

    }

    private struct ChunkIndexLod
    {
        public ChunkIndex chunkIndex;
        public int lod;

        public ChunkIndexLod(ChunkIndex chunkIndex, int lod)
        {
            this.chunkIndex = chunkIndex;
            this.lod = lod;
        }
    }

    /// <summary>
    /// Applies the oldest pending change, drops it and waits for the end of the frame, so this
    /// coroutine spreads LOD updates at one per frame. Changes for chunks removed in the meantime
    /// are discarded.
    /// </summary>
    IEnumerator ChangeLodLoop()
    {
        ChunkIndexLod chunkIndexLod;
        while (toChangeLod.Count > 0)
        {
            chunkIndexLod = ((ChunkIndexLod) toChangeLod[0]);
            if (chunkIndexToChunk.ContainsKey(chunkIndexLod.chunkIndex))
            {
                UpdateLodOnChunks(chunkIndexToChunk[chunkIndexLod.chunkIndex], chunkIndexLod.lod);
            }
            toChangeLod.RemoveAt(0);
            yield return new WaitForEndOfFrame();
        }
    }

    private float CalculateChunkDistance(Vector3 chunkPos)
    {
        var playerPos = followedObject.transform.position.WithY(0);
        return CalculateChunkDistance(chunkPos, playerPos);
    }
    
    /// <summary>
    /// Result is in chunk widths: with sizeOfChunk 16 and a chunk centre 40 units away, it is 2.5.
    /// </summary>
    private float CalculateChunkDistance(Vector3 chunkPos, Vector3 objectPos)
    {
        return Vector3.Distance(chunkPos,objectPos) / worldConfig.sizeOfChunk;  
    }


    /// <summary>
    /// Each marked chunk is reported to SaveTransformManager when one is registered, then its
    /// GameObject is destroyed and its index dropped from both maps. Afterwards the set is replaced
    /// with an empty one.
    /// </summary>
    private void RemoveUnneeded()
    {
        foreach (var index in toRemove)
        {
            if (Common.Managers.Manager.Contains<SaveTransformManager>())
            {
                Common.Managers.Manager.Get<SaveTransformManager>().ChunkDespawned(chunkIndexToChunk[index]);
            }
            Destroy(spawnedChunks[index].gameObject);
            spawnedChunks.Remove(index);
            chunkIndexToChunk.Remove(index);
        }

        toRemove = new HashSet<ChunkIndex>();
    }

    private void DestroyFarAway(ChunkIndex key, float distance)
    {
        // A chunk whose index is still waiting in the spawn queue is never marked.
        if (indexesAtStack.Contains(key))
        {
            return;
        }
        if (distance > despawnDistance)
        {
            toRemove.Add(key);
        }
    }

    private GameObject CreateParent()
    {
        return new GameObject("ChunkParent");
    }
    
    private void SpawnNearby()
    {
        SpawnNewChunks();
    }
    
    private void ActivateCollidersOnNear(Chunk chunk, float distance)
    {
        // Colliders are on only below colliderChunkDisance chunk widths and are switched off again
        // beyond it.
        chunk.EnableCollider(distance  < worldConfig.colliderChunkDisance);
    }
    
    /// <summary>
    /// LOD grows with distance raised to lodPow, floored in steps of lodDiff. With lodPow 2 and
    /// lodDiff 4, a chunk 3 widths away gets floor(9 / 4) = 2 and one 1.5 away gets floor(2.25 / 4)
    /// = 0.
    /// </summary>
    private int GetLodNumber(float distance)
    {
        return Mathf.FloorToInt(Mathf.Pow(distance , worldConfig.lodPow)  / worldConfig.lodDiff);
    }
    
    private void UpdateLodOnChunks(Chunk chunk, int lod)
    {
         chunk.ChangeLod(lod, false);
    }

    /// <summary>
    /// Dequeues until the queue is empty or chunksPerFrame chunks have been created. Indexes that
    /// are already spawned are dequeued without counting against the budget, and every dequeued
    /// index leaves indexesAtStack.
    /// </summary>
    private void SpawnNewChunks()
    {
        createdChunksThisFrame = 0;
        while (true)
        {
            if (indexesQueue.Count == 0 || indexesQueue.Peek() == null)
            {
                break;
            }
           
            var index = indexesQueue.Dequeue();
            indexesAtStack.Remove(index);
            if (!spawnedChunks.ContainsKey(index))
            {
                CreateChunk(index);
                createdChunksThisFrame++;
            }

            if (createdChunksThisFrame >= worldConfig.chunksPerFrame)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Enqueues, in spiral order, each nearby index that is neither spawned nor already queued, so
    /// the queue holds no duplicates.
    /// </summary>
    private void AddNewIndexes()
    {
        GetNearByIndexes(followedObject.transform.position).ForEach(index =>
        {
            if (spawnedChunks.ContainsKey(index) || indexesAtStack.Contains(index))
            {
                return;
            }
            indexesQueue.Enqueue(index);
            indexesAtStack.Add(index);
        });
    }
    
    private List<ChunkIndex> GetNearByIndexes(Vector3 position)
    {
        position = position.WithY(0);
        var toReturn = new List<ChunkIndex>();
        // GetSpiral hands back a list owned by the index object, so its contents are copied into a
        // new list.
        toReturn.AddRange(ChunkIndex.GetFromPosition(position, worldConfig.sizeOfChunk).GetSpiral( worldConfig.spawningRange));
        return toReturn;
    }

    /// <summary>
    /// Looks up through chunkIndexToChunk; the overload below reaches the same chunk through
    /// spawnedChunks and GetComponent.
    /// </summary>
    public bool TryToGetChunk(ChunkIndex index, out Chunk chunk)
    {
        if (chunkIndexToChunk.ContainsKey(index))
        {
            chunk = chunkIndexToChunk[index];
            return true;
        }
        chunk = null;
        return false;
    }
    
    
    public bool ChunkExist(ChunkIndex index)
    {
        return spawnedChunks.ContainsKey(index);
    }

    public Chunk TryToGetChunk(ChunkIndex index)
    {
        if (spawnedChunks.ContainsKey(index))
        {
            return spawnedChunks[index].GetComponent<Chunk>();
        }
        return null;
    }

    /// <summary>
    /// Returns null when the neighbouring chunk is not spawned.
    /// </summary>
    public Chunk GetNeighbour(ChunkIndex index, Direction dir)
    {
        return TryToGetChunk(index.GetNeighbour(dir));
    }
    
    /// <summary>
    /// The chunk's starting LOD comes from its distance to the followed object at creation. It is
    /// added to both maps before its neighbours are notified; Dictionary.Add throws on a duplicate
    /// key, which SpawnNewChunks avoids by checking spawnedChunks first.
    /// </summary>
    private GameObject CreateChunk(ChunkIndex index)
    {

        var chunk = Object.Instantiate(worldConfig.chunk);
        var pos = index.GetWorldPosition(worldConfig.sizeOfChunk);
        chunk.name = "chunk_" + index;
        chunk.transform.SetParent(chunkParent.transform);
        chunk.transform.localPosition = pos;
        
        chunk.Generate(index, chunkInit,GetLodNumber(CalculateChunkDistance(pos)));
        
        spawnedChunks.Add(index, chunk.transform);
        chunkIndexToChunk.Add(index, chunk);
        
        // Only the four orthogonal neighbours that already exist are notified.
        index.neighboursGrid.ForEach(InformChunkOnCreationIfExist);
        return chunk.gameObject;
    }

    private void InformChunkOnCreationIfExist(ChunkIndex index)
    {
        if (chunkIndexToChunk.ContainsKey(index))
        {
            chunkIndexToChunk[index].OnNeighbourCreated(index);
        }

    }

    private GameObject CreateChunkAtIndex(ChunkIndex index)
    {
        return CreateChunk(index);
    }
}
