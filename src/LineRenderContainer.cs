/*
 * Public lists of line renderers and point lists for other components to fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineRenderContainer : MonoBehaviour
{
    public List<LineRenderer> lineRenderers = new List<LineRenderer>();
    public List<List<Vector3>> points = new List<List<Vector3>>();
}
