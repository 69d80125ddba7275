/*
 * Puts a material handed down by a parent structure onto the MeshRenderer of its own GameObject,
 * and does nothing if there is none.
 */
using UnityEngine;

public class BiomMaterialReceiver : MonoBehaviour
{
    private MeshRenderer _meshRenderer;

    public MeshRenderer meshRenderer
    {
        get
        {
            if (_meshRenderer == null)
            {
                _meshRenderer = GetComponent<MeshRenderer>();
            }
            return _meshRenderer;
        }
    }

    public void ReceiveMaterial(Material mat)
    {
        if (meshRenderer != null)
        {
            meshRenderer.material = mat;
        }
    }
}
