/*
 * Builds and maintains one terrain chunk as a Unity mesh. Generate stores the shared init settings
 * in a static field, creates the chunk's mob and structure generators and calls CreateChunk.
 * CreateChunk fetches a height and colour grid sized for the chosen lod, replaces ocean samples
 * with ocean-floor heights, and meshes the grid either inline or on a thread-pool thread. The
 * finished mesh is parked under meshLock, and Update applies it on the main thread: renderer,
 * water plane, structures, mobs, collider and fences. Placement checks test a position against
 * this chunk's owned district polygons.
 */
using Mobs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Managers;
using UnityEngine;
using WorldGenerator;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Chunk : MonoBehaviour, IIndexable {
	public struct LodInfo {
		public int lod;
		public int lodDataSize;
		public float sizeOfStep;
		public ShadingType shading;

		public LodInfo (int lod, int baseSize, float baseStep) {
			this.lod = lod;
			this.lodDataSize = GetLodDataSize (lod, baseSize);
			// With baseSize 65 and lod 2, lodDataSize is 17, so one step spans 65/17, about 3.8
			// base steps; lods above 3 get Basic shading.
			this.sizeOfStep = ((float)baseSize / lodDataSize) * baseStep;
			this.shading = lod > 3 ? ShadingType.Basic : ShadingType.Full;
		}
	}

	public bool createLakes = false;
	// index of the chunk in the world 
	public ChunkIndex index;

	// chunks own liquid surface
	public GameObject waterSurface;
	public WorldGenerator.Vector2i texturePos;
	private Vector3 waterPos;

	/// <summary>
	/// Shared by all chunks and overwritten by each Generate call; CreateChunk and ChangeLod read
	/// it, so Generate must run first.
	/// </summary>
	private static ChunkInitDTO dto;
	
	// reference to mesh that created terrain
	private MeshFilter meshFilter;

	// reference to collider of terrain
	private MeshCollider meshCollider;

	// material of terrain
	private MeshRenderer meshRenderer;

	// info about what is the parent chunk of this chunk, when creating detailed terrian
	public Chunk parent;

	// list of chunks that are created with high detail
	public List<Chunk> subChunks;

	// mob generator is used to create mobs for a chunk
	public MobGenerator mobGenerator;

	// structure generator is used to create structures for a chunk
	public Structures.StructureGenerator structureGenerator;

	// did this chunk contain water data or not
	public bool containsWater = false;

	// list of children, that represent their own pool of water
	public List<GameObject> subObjectsWater;

	/// <summary>
	/// Represent unique id of chunk, that works between different runs of game, used for structure data 
	/// serialization
	/// </summary>
	public string globalId {
		// Nested chunks prefix their parent's id and a dot, so the id carries the full ancestor
		// chain.
		get {
			if (parent != null)
				return string.Format ("{0}.{1}", parent.globalId, index.ToString ());

			return index.ToString ();
		}
	}

	public bool needsToRegenerate = false;

	private ChunkData data;

	// currently used lod for this chunk
	public int currentLodNumber = -1;
	private LodInfo lodInfo;


	private MeshInformation meshInfo;

	private bool shouldCreateMesh;

	// guards meshInfo and shouldCreateMesh, written by the mesh jobs on pool threads; only the job
	// of the latest CreateChunk hands its mesh over
	private readonly object meshLock = new object ();
	/// <summary>
	/// Raised by each CreateChunk; a mesh job keeps its result only if the number it started with
	/// is still current.
	/// </summary>
	private int meshJob;

	private bool canBuy {
		get {
			return Manager.Get<SoftCurrencyManager> ().chunksSold;
		}
	}

	public static int GetLodDataSize(int lod, int baseSize) {
		// Halves the intervals per lod and adds the end sample back, never going below 3: baseSize
		// 65 gives 65 at lod 0, 17 at lod 2, and 3 at lod 6.
		return Mathf.Max (3, Mathf.FloorToInt ((baseSize - 1) / Mathf.Pow(2, lod)) + 1);
	}


	public void Generate(ChunkIndex index, ChunkInitDTO dataObject, int lod) {
		this.index = index;
		// Set first, since the water position and both generators read the static dto.
		Chunk.dto = dataObject;

		waterPos = new Vector3 (0, dto.oceanHeight, 0);

		RemoveWater ();

		this.mobGenerator = new MobGenerator (this, index, dto);
		this.structureGenerator = new Structures.StructureGenerator (this, index, dto);

		this.meshRenderer = GetComponent<MeshRenderer> ();
		this.meshFilter = GetComponent<MeshFilter>();

		currentLodNumber = lod;
		CreateChunk (lod);
	}

	void RemoveWater() {
		if (subObjectsWater != null) {
			foreach (GameObject g in subObjectsWater) {
				Destroy (g);
			}
		}
		this.subObjectsWater = new List<GameObject> ();

	}

	public void CreateChunk(int lod, bool instant = false) {
		lodInfo = new LodInfo (lod, dto.dataSize, dto.stepSize);

		// request data and after it creates mesh using that data
		data = dto.provider.GetChunkData (index, lodInfo.lodDataSize, lodInfo.sizeOfStep, dto.scale, lod, out texturePos);
		int job;
		// A new job number with shouldCreateMesh cleared drops any mesh an older job already
		// handed over and makes jobs still running discard theirs.
		lock (meshLock) {
			job = ++meshJob;
			shouldCreateMesh = false;
		}

		// Must precede meshing: ocean samples in data.points are rewritten in place, and the mesh
		// job reads them.
		ApplyContextInformation (data, lod);
		// The instant path also only parks the mesh; Update applies it.
		if (instant) {
			GenerateMeshInstant (data, lodInfo, job);
		} else {
			GenerateMeshData (data, lodInfo, job);
		}
	}

	private void UseMeshData(MeshInformation meshData, ChunkData data, int lod) {
		// Assigned before RegenerateCollider, which copies the filter's mesh into the collider.
		RegenerateMesh (meshData);
		CheckWaterMeshes (meshData);
		if (containsWater) {
			GetWaterPlane ();
		}

		structureGenerator.UpdateStructures (data, lod);
		mobGenerator.UpdateMobs (data, lod);

		RegenerateCollider ();

		// free up resources
		meshData.Clear ();

		if (Manager.Contains<SaveTransformManager> ()) {
			Manager.Get<SaveTransformManager> ().ChunkSpawned (this);
		}
	}

	public IEnumerator Regenerate() {
		// needsToRegenerate is cleared once the rebuild starts, before its mesh is applied.
		yield return new WaitForEndOfFrame ();
		CreateChunk (currentLodNumber);
		needsToRegenerate = false;
	}

	void CheckWaterMeshes(MeshInformation data) {
		List<int> lakeSubtris = data.GetSubtris (WorldGenerator.PixelColorsProvider.PixelType.LAKE);
		if (lakeSubtris == null) {
			return;
		}
		Dictionary<int, int> vertexMapping = new Dictionary<int, int>();
		List <Vector3> vertices = new List<Vector3> ();
		List <int> tris = new List<int>();
		// Gives lake triangles their own vertex list, flattened to y 0, reusing repeated indices:
		// indices 5, 7, 5 yield two vertices and triangles 0, 1, 0.
		lakeSubtris.ForEach ((index) => {
			if(vertexMapping.ContainsKey(index)) {
				tris.Add(vertexMapping[index]);
			} else {
				vertices.Add(data.vertices[index]);
				vertices[vertices.Count - 1] = vertices[vertices.Count - 1].WithY(0);
				vertexMapping[index] = vertices.Count - 1;
				tris.Add(vertices.Count - 1);
			}
		});
		
		float height = dto.sectorKeeper.GetHeightOfNearestLake(this.transform.position);
		return;
	}

	void GetWaterPlane() {
		if (waterSurface != null) {
			Destroy(waterSurface.gameObject);
		}
		this.waterSurface = WorldSupervisor.instance.waterSolution.GetWaterFragment();

		this.waterSurface.transform.SetParent (this.transform);
		this.waterSurface.transform.localPosition = waterPos;
		this.waterSurface.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Clones waterSurface, so one must exist; the clone goes into subObjectsWater so that
	/// RemoveWater destroys it.
	/// </summary>
	GameObject CreateWaterSubobject (Mesh mesh, float posY) {
		GameObject water = GameObject.Instantiate (this.waterSurface);
		water.GetComponent<MeshFilter> ().mesh = mesh;
		this.subObjectsWater.Add (water);

		water.transform.SetParent (this.transform);
		water.transform.localScale = Vector3.one * 1.1f;
		water.transform.localPosition = new Vector3 (0, posY, 0);
		return water;
	}

	void Update() {
		// Runs on the main thread, where Unity mesh calls belong; a job finishing meanwhile waits
		// on the lock until the mesh is applied.
		lock (meshLock) {
			if (shouldCreateMesh && meshInfo.vertices != null) {
				UseMeshData (meshInfo, data, lodInfo.lod);
				meshInfo = null;
				data = null;
				shouldCreateMesh = false;
			}
		}
	}

	private void GenerateMeshData(ChunkData data, LodInfo lodInfo, int job) {
		// The work item holds its own copy of the lodInfo struct and the job number, so later
		// CreateChunk calls do not affect them.
		ThreadPool.QueueUserWorkItem (delegate(object p) {
			GenerateMeshInstant (data, lodInfo, job);
		});
	}

	private void GenerateMeshInstant(ChunkData data, LodInfo lodInfo, int job) {
		MeshInformation mesh = dto.meshCreator.GetStandardGridMesh(
			dto.sizeOfChunk, 
			data.points, 
			data.colors, 
			lodInfo.shading
		);
		lock (meshLock) {
			if (job == meshJob) {
				this.meshInfo = mesh;
				shouldCreateMesh = true;
			}
		}
	}

	void ApplyContextInformation(ChunkData chunkData, int lod) {
		for (int x = 0; x < chunkData.points.GetLength(0); x ++) {
			for (int y = 0; y < chunkData.points.GetLength (1); y ++) {
				ApplyOcean (chunkData, x, y);
			}
		}
	}

	void ApplyRiver(ChunkData chunkData, int x, int y) {
		if (chunkData.colors [x, y].Equals (PixelColorsProvider.GetColor (PixelColorsProvider.PixelType.RIVER))) {
			chunkData.points [x, y] -= dto.riverDepth;
		}
	}

	void ApplyLake(ChunkData chunkData, int x, int y) {
		if (chunkData.colors [x, y].Equals (PixelColorsProvider.GetColor (PixelColorsProvider.PixelType.LAKE))) {
			// Every lake sample gets the same height: the nearest lake's level at the chunk's
			// world position, minus lakeDepth.
			chunkData.points [x, y] = dto.sectorKeeper.GetHeightOfNearestLake (this.index.GetWorldPosition (dto.dataSize)) - dto.lakeDepth;
		}
	}

	void ApplyOcean(ChunkData chunkData, int x, int y) {
		// Transparent samples count as ocean too; the step passed is sizeOfChunk over the sample
		// intervals, e.g. 64 over 16 intervals for 17 samples gives 4.
		if (chunkData.colors [x, y].Equals (PixelColorsProvider.GetColor (PixelColorsProvider.PixelType.OCEAN)) || chunkData.colors [x, y].Equals (Color.clear)) {
			chunkData.points [x, y] = dto.provider.GetOceanFloor (
				index,
				dto.oceanPerlinScale,
				dto.oceanHardOffset,
				dto.sizeOfChunk,
				((float)dto.sizeOfChunk) / (chunkData.points.GetLength (0) - 1),
				x, 
				y);
			containsWater = true;
		}
	}

	void RegenerateMesh(MeshInformation meshInfo) {
		meshFilter.mesh = meshInfo.CreateMesh ();
		meshRenderer.materials = meshInfo.GetMaterials (dto.biomMaterials);
	}

	void DrawEdges(MeshEdges edges) {
		DrawLine (edges.top, Color.blue);
		DrawLine (edges.left, Color.green);
		DrawLine (edges.right, Color.cyan);
		DrawLine (edges.bottom, Color.red);
	}

	void DrawTriangle(Vector3 v0, Vector3 v1, Vector3 v2, Color color) {
		Debug.DrawLine (v0, v1, color, 100);
		Debug.DrawLine (v1, v2, color, 100);
		Debug.DrawLine (v2, v0, color, 100);
	}

	void DrawLine(List<Vector3> line, Color color) {
		for (int i = 0; i < line.Count - 1; i ++) {
			Debug.DrawLine (line [i] + transform.position, line [i + 1] + transform.position, color, 30000);
		}
	}

	public void ChangeLod(int lod, bool force) {
		// Skipped for the current lod or without a mesh creator or MeshFilter; currentLodNumber
		// changes only when a rebuild starts.
		if (currentLodNumber == lod)
			return;

		MeshFilter myFilter = GetComponent<MeshFilter> ();
		if (dto.meshCreator == null || myFilter == null)
			return;
		
		currentLodNumber = lod;
		CreateChunk (lod);



	}

	public void OnNeighbourCreated(ChunkIndex created) {
	}

	public void CreateFence() {
		if(!Manager.Contains<FenceManager>()) {
			return;
		}
		// Only owned district shapes get a fence, and each one first turns this chunk's collider
		// on.
		var shapes = WorldSupervisor.instance.sectorKeeper.chunksToDiscricts[index];
		foreach(var shape in shapes) {
			if(shape.isOwned) {
				EnableCollider (true);
				Manager.Get<FenceManager> ().FencePolygon (shape, index);
			}
		}
	}

	int GetTriangleType(Vector2 pos) {
		// Cells alternate their diagonal by parity: equal parities split along x = y (0 below, 1
		// above), mixed parities along x + y = 1 (2 below, 3 above); (1.3, 0.5) has parities 1, 0
		// and 0.7 > 0.5, so it is type 2. A negative coordinate gives parity -1 and takes the last
		// branch.
		var xInArray = Mathf.FloorToInt (pos.x) % 2;
		var yInArray = Mathf.FloorToInt (pos.y) % 2;

		var xInside = Mathf.Repeat (pos.x, 1);
		var yInside = Mathf.Repeat (pos.y, 1);

		if (xInArray == 0 && yInArray == 0) {
			return xInside > yInside ? 0 : 1;
		} else if (xInArray == 0 && yInArray == 1) {
			return (-xInside + 1) > yInside ? 2 : 3;
		} else if (xInArray == 1 && yInArray == 0) {
			return (-xInside + 1) > yInside ? 2 : 3;
		} else {
			return xInside > yInside ? 0 : 1;
		}
	}

	public Plane GetTriangleHit(float[,] positions, Vector2 pos) {
		var length = positions.GetLength (0);
		// a place on the far edge lies in the last cell
		pos = new Vector2 (Mathf.Min (pos.x, length - 1.001f), Mathf.Min (pos.y, length - 1.001f));
		var xInArray = Mathf.FloorToInt (pos.x);
		var yInArray = Mathf.FloorToInt (pos.y);

		// The transform is the chunk's centre, so subtracting half the chunk reaches its corner;
		// with sizeOfChunk 64 and 17 samples the step is 4, so cell 3 starts 12 units from that
		// corner.
		var sizeOfStep = ((float)dto.sizeOfChunk) / (length - 1);
		var halfChunk = dto.sizeOfChunk / 2f;

		var triangleType = GetTriangleType (pos);

		// chunk bottom left corner 0,0;

		var x0 = xInArray * sizeOfStep + transform.GetPositionX() - halfChunk;
		var x1 = (xInArray + 1) * sizeOfStep + transform.GetPositionX() - halfChunk;

		var y0 = yInArray * sizeOfStep + transform.GetPositionZ() - halfChunk;
		var y1 = (yInArray + 1) * sizeOfStep + transform.GetPositionZ() - halfChunk;
		// A cell whose far corner leaves the grid gets a default Plane with a zero normal.
		if (xInArray + 1 >= length || yInArray + 1 >= length) {
			return new Plane ();
		}
		// Each branch uses the corners of the triangle GetTriangleType chose, with heights read
		// from positions; the corner order sets which way the normal faces.
		if (triangleType == 0) {
			return new Plane (
				new Vector3 (x0, positions [xInArray, yInArray], y0),
				new Vector3 (x1, positions [xInArray + 1, yInArray], y0), 
				new Vector3 (x1, positions [xInArray + 1, yInArray + 1], y1));
		} else if (triangleType == 1) {
			return new Plane (
				new Vector3 (x1, positions [xInArray + 1, yInArray + 1], y1),
				new Vector3 (x0, positions [xInArray, yInArray + 1], y1), 
				new Vector3 (x0, positions [xInArray, yInArray], y0));
		} else if (triangleType == 2) {
			return new Plane (
				new Vector3 (x0, positions [xInArray, yInArray], y0),
				new Vector3 (x1, positions [xInArray + 1, yInArray], y0), 
				new Vector3 (x0, positions [xInArray, yInArray + 1], y1));
		} else {
			return new Plane (
				new Vector3 (x1, positions [xInArray + 1, yInArray + 1], y1),
				new Vector3 (x0, positions [xInArray, yInArray + 1], y1), 
				new Vector3 (x1, positions [xInArray + 1, yInArray], y0));
		}

	}

	public void RegenerateCollider() {
		// Nothing happens until EnableCollider has supplied a collider, or while that collider is
		// disabled.
		if (meshCollider == null) {
			return;
		}
		if (meshCollider.enabled) {

			meshCollider.sharedMesh = GetComponent<MeshFilter> ().mesh;
			CreateFence ();
		}
	}

	public void EnableCollider(bool enable) {
		mobGenerator.OnChunkColliderEnable (enable);
		if (meshCollider == null) {
			// Disabling before any collider was looked up stops here, so none is added just to be
			// turned off.
			if (!enable)
				return;
			meshCollider = GetComponent<MeshCollider> ();
		}
		if (meshCollider == null) {
			meshCollider = gameObject.AddComponent<MeshCollider>();
		}
		if (meshCollider.enabled == enable)
			return;
		meshCollider.enabled = enable;
		if (enable)
			meshCollider.sharedMesh = GetComponent<MeshFilter> ().mesh;
		
	}

	public IVector3Index GetIndex() {
		return index;
	}

	// A place in the chunk's data grid (dataSize samples a side) as a place in a grid of length
	// samples (the current lod's) and as a world position at height 0.
	public void GetPositionsFromGrid(int length, Vector2 gridPosition, out Vector2 smallerPosition, out Vector3 worldPosition) {
		worldPosition = index.GridPositionToRealPosition (gridPosition, dto.sizeOfChunk, dto.dataSize - 1);
		smallerPosition = index.RealPositionToGrid (worldPosition, dto.sizeOfChunk, length);
	}

	public ChunkData GetOrCreateChunkData() {
		// Fetched at the current lod's size but with lod 0 passed, and without the ocean rule
		// applied.
		data = data ?? dto.provider.GetChunkData (index, lodInfo.lodDataSize, lodInfo.sizeOfStep, dto.scale, 0, out texturePos);
		return data;
	}

	public bool CanIPlaceOnThisChunk(Vector3 position, string client = "Player") {
		var activePolygons = WorldSupervisor.instance.sectorKeeper.chunksToDiscricts [index];
		var polygon = GetPolygonAtPosition (position, activePolygons);
		return polygon != null && polygon.isOwned;
	}

	static SimplePolygon GetPolygonAtPosition(Vector3 position, List<SimplePolygon> polygons) {
		foreach(var polygon in polygons) {
			// The outline is every distinct edge endpoint, sorted by angle around the polygon's
			// centre, which traces the boundary when the shape is star-shaped around that centre.
			var edges = new List<Vector2>();
			for(int i = 0; i < polygon.edges.Count; i ++) {			
				var pos1 = SectorKeeper.GetMapPositionFromPolygon (polygon.edges [i].start.position);
				var vec1 = new Vector2 (pos1.x, pos1.z);
				if (!edges.Contains (vec1)) {
					edges.Add (vec1);
				}
			
				var pos2 = SectorKeeper.GetMapPositionFromPolygon (polygon.edges [i].end.position);
				var vec2 = new Vector2 (pos2.x,pos2.z);
				if (!edges.Contains (vec2)) {
					edges.Add (vec2);
				}
			}
			edges = edges.OrderBy ((x) => {
				return Mathf.Atan2 (x.x - polygon.realWorldPosition.x, x.y - polygon.realWorldPosition.z);
			}).ToList ();
			if (IsPointInPolygon (edges.ToArray (), new Vector2 (position.x, position.z))) {
				return polygon;
			}
		}
		return null;
	}

	public static bool IsPointInPolygon(Vector2[] points, Vector2 position)
	{
		int i, j;
		bool result = false;
		// Even-odd ray test: each edge that straddles the point's y and crosses it to the right
		// flips the result. For the square (0,0), (2,0), (2,2), (0,2) and the point (1,1), only
		// the edge at x 2 crosses, so the result is true. Straddling means the edge's y values
		// differ, so there is no division by zero.
		for (i = 0, j = points.Length - 1; i < points.Length; j = i++)
		{
			if ((points[i].y > position.y) != (points[j].y > position.y) &&
				position.x < (points[j].x - points[i].x) * (position.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
			{
				result = !result;
			}
		}
		return result;
	}

	public void SetChunkOwner() {
		CreateFence ();
	}
}
