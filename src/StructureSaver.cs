/*
 * Pairs a target object with a structure group; needs a BoxCollider.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class StructureSaver : MonoBehaviour {
    public GameObject targetToSave;
    public StructureGroup toLoad;
}
