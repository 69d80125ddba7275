/*
 * Extension that sets a GameObject's layer and, by default, the layer of every descendant,
 * including inactive ones.
 */
using JetBrains.Annotations;
using UnityEngine;

public static class GameObjectExtensions
{
	public static void SetLayer(this GameObject parent, int layer, bool includeChildren = true)
	{
		parent.layer = layer;
		if (includeChildren)
		{
			foreach (Transform trans in parent.transform.GetComponentsInChildren<Transform>(true)) {
				trans.gameObject.layer = layer;
			}
		}
	}
}
