using UnityEngine;

public class LodMeshChanger : MonoBehaviour
{
    MeshFilter _meshFilter;
    public MeshFilter meshFilter
    {
        get {
            if (_meshFilter == null)
            {
                _meshFilter = GetComponent<MeshFilter>();
            }
            return _meshFilter;
        }
    }
    public Mesh[] lodMeshes;
    public bool hideIfNoLod;

    public int currentLod;

    public void ChangeLod(int lod)
    {
        if (meshFilter == null || lodMeshes.Length == 0 || !isActiveAndEnabled)
        {
            return;
        }
        if (currentLod == lod)
        {
            return;
        }
        EnableTagedChildren(lod == 0);
        ChangeMeshLod(lod);
    }

    void ChangeMeshLod(int lod)
    {
        currentLod = lod;
        
        if (lod >= lodMeshes.Length && hideIfNoLod)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            meshFilter.mesh = lodMeshes[lod < lodMeshes.Length ? lod : lodMeshes.Length - 1];
        }
    }

    void EnableTagedChildren(bool enabled)
    {
        foreach (Transform transform in transform)
        {
            if (transform.gameObject.CompareTag("Interior"))
            {
                transform.gameObject.SetActive(enabled);
            }
        }
    }
}
