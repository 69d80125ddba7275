/*
 * A structure built from several parts, which hands LOD and biome material to its child
 * LodMeshChanger and BiomMaterialReceiver components instead of to a mesh of its own. This LoadLod
 * does not skip a repeated LOD and does not touch the billboard or the colliders. The child lists
 * are looked up again whenever they are empty.
 */
using System;
using System.Collections;
using UnityEngine;

public class ComplexStructure : BasicStructure
{
    private BiomMaterialReceiver[] _slaveArrayMaterial;
    private LodMeshChanger[] _slaveArrayLod;

    public BiomMaterialReceiver[] slaveArrayMaterial
    {
        get
        {
            if (_slaveArrayMaterial == null || _slaveArrayMaterial.Length == 0)
            {
                _slaveArrayMaterial = GetComponentsInChildren<BiomMaterialReceiver>();
            }
            return _slaveArrayMaterial;
        }
    }

    public LodMeshChanger[] slaveArrayLod
    {
        get
        {
            if (_slaveArrayLod == null || _slaveArrayLod.Length == 0)
            {
                _slaveArrayLod = GetComponentsInChildren<LodMeshChanger>();
            }
            return _slaveArrayLod;
        }
    }

    protected override void DecideMaterial()
    {
        if (!ShouldRecolor())
        {
            return;
        }
        Material material = WorldSupervisor.instance.biomMaterials.GetStructureMaterial(runtimeData.biom, swaying);
        StartCoroutine(ChangeMaterial(material));
    }

    private IEnumerator ChangeMaterial(Material mat)
    {
        // Applying the material waits until the end of the frame, and then each receiver found at
        // that moment gets it.
        yield return new WaitForEndOfFrame();
        Array.ForEach(slaveArrayMaterial, slaveMat => slaveMat.ReceiveMaterial(mat));
    }

    public override void LoadLod(int lod)
    {
        Array.ForEach(slaveArrayLod, lodChange => lodChange.ChangeLod(lod));
        DecideMaterial();
    }
}
