// Finding descendants of a game object by name.
using System.Collections.Generic;
using UnityEngine;

public static class ChildrenExtensions
{
    // Every transform under the object (not the object itself) with that name, in hierarchy order.
    public static List<Transform> GetChildrenWithName(this GameObject gameObject, string name)
    {
        List<Transform> found = new List<Transform>();
        foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
        {
            if (t != gameObject.transform && t.name == name)
                found.Add(t);
        }
        return found;
    }
}
