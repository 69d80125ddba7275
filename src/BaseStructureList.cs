/*
 * Gives the inspector a component that holds a list of BaseStructure items.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseStructureList : MonoBehaviour {

    public List<BaseStructure> items;

}
