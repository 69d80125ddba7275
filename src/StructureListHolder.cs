/*
 * Inspector holder for a list of structure definitions and a list of structure groups.
 */
using UnityEngine;
using System.Collections.Generic;

public class StructureListHolder : MonoBehaviour {
    public List<StructureInfo> structures;
    public List<StructureGroup> structuresGroup;
}
