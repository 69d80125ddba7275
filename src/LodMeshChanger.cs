/*
 * Swaps the mesh on this object's MeshFilter to match a requested level of detail. Interior-tagged
 * direct children are shown only at level 0.
 */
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
        // an object this changer hid for want of a mesh still takes the next level, to show again
        if (meshFilter == null || lodMeshes.Length == 0 || !isActiveAndEnabled && !(hideIfNoLod && currentLod >= lodMeshes.Length))
        {
            return;
        }
        if (currentLod == lod)
        {
            return;
        }
        EnableTaggedChildren(lod == 0);
        ChangeMeshLod(lod);
    }

    void ChangeMeshLod(int lod)
    {
        currentLod = lod;
        
        // A level past the array hides the object when hideIfNoLod is set. Otherwise it uses the
        // last mesh: with three meshes, level 5 shows mesh 2.
        if (lod >= lodMeshes.Length && hideIfNoLod)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
            meshFilter.mesh = lodMeshes[lod < lodMeshes.Length ? lod : lodMeshes.Length - 1];
        }
    }

    void EnableTaggedChildren(bool enabled)
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.CompareTag("Interior"))
            {
                child.gameObject.SetActive(enabled);
            }
        }
    }
}
