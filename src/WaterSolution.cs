/*
 * On first use, builds one hidden water template: a flat grid mesh of resolution by resolution
 * points, sized to a chunk, with the water material, the water layer and a thin box collider,
 * parented under this object. GetWaterFragment returns active copies of it. Init must supply the
 * mesh creator and chunk data before the first request.
 */
using Common.Managers;
using UnityEngine;

public class WaterSolution : MonoBehaviour {
    GameObject _waterFragment;
    public GameObject waterFragment
    {
        get
        {
            if (_waterFragment == null)
            {
                // All heights are zero, so the grid is flat.
                var heights = new float[resolution, resolution];
                Color[,] colors = new Color[resolution, resolution];

                var meshInformation = meshCreator.GetStandardClassicalGridMesh(dto.sizeOfChunk, heights, colors);
                _waterFragment = new GameObject("waterPrefab", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
                _waterFragment.layer = LayerConst.GetWaterLayer();
                _waterFragment.GetComponent<MeshFilter>().mesh = meshInformation.CreateMesh();
                _waterFragment.GetComponent<MeshRenderer>().material = waterMaterial;
                _waterFragment.GetComponent<BoxCollider>().size = new Vector3(dto.sizeOfChunk, 1, dto.sizeOfChunk);
                _waterFragment.transform.SetParent(transform);
                // The template stays inactive; only the copies are switched on.
                _waterFragment.SetActive(false);
            }
            return _waterFragment;
        }
    }

    public int resolution;
    public Material waterMaterial;

    MeshCreator meshCreator;
    ChunkInitDTO dto;

    public void Init(MeshCreator meshCreator, ChunkInitDTO dto) {
        this.meshCreator = meshCreator;
        this.dto = dto;
    }

    public GameObject GetWaterFragment() {
        var water = Instantiate(waterFragment);
        water.SetActive(true);
        return water;
    }
}
