/*
 * Keeps one Fence component per SimplePolygon, each on its own child GameObject of this manager.
 * Fencing a polygon that already has a fence only regenerates that fence. Fencing a new polygon
 * creates its fence and then regenerates every fence.
 */
using System.Collections.Generic;
using WorldGenerator;

public class FenceManager : Common.Managers.Manager {

    public Dictionary<SimplePolygon, Fence> polygonToFence = new Dictionary<SimplePolygon, Fence>();

    public override void Init(){

    }

    public void FencePolygon(SimplePolygon toFence, ChunkIndex index = null){
        if (polygonToFence.ContainsKey(toFence)){
            polygonToFence[toFence].RegenerateFence();
            return;
        }
        if (index == null){
            // Without an explicit index, the first chunk listed for the polygon's id in the sector
            // keeper is used.
            index = WorldSupervisor.instance.sectorKeeper.discrictsToChunks[toFence.id][0];
        }
        var fenceObject = new UnityEngine.GameObject();
        fenceObject.transform.SetParent(transform);
        var fence = fenceObject.AddComponent<Fence>();
        polygonToFence[toFence] = fence;
        fence.CreateFence(toFence, index);
        RegenerateAll();
    }

    public void RegenerateAll(){
        foreach (var fence in polygonToFence) {
            fence.Value.RegenerateFence();
        }
    }

    /// <summary>
    /// Polygons without a fence are ignored.
    /// </summary>
    public void SetFenceActive(SimplePolygon polygon, bool active){
        if (polygonToFence.ContainsKey(polygon)){
            polygonToFence[polygon].SetActive(active);
        }
    }
}
