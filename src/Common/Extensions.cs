// Small helpers the game calls on engine types and strings.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class DestroyUtil
{
    public static void DestroyIfNotNull(this UnityEngine.Object target)
    {
        // Unity's overloaded comparison makes an already destroyed object count as null here too,
        // so it is skipped as well.
        if (target != null)
        {
            UnityEngine.Object.Destroy(target);
        }
    }
}

public static class CommonExtensions
{
    public static bool IsActive(this GameObject gameObject)
    {
        // Reads only the object's own flag, which can be true while an inactive parent keeps the
        // object hidden.
        return gameObject.activeSelf;
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        // An existing component is returned instead of adding one, so a second call gives back the
        // same component.
        return component != null ? component : gameObject.AddComponent<T>();
    }

    public static void AddClickListener(this Button button, Action action)
    {
        // The listener is a new lambda wrapping action, so RemoveListener with the same action
        // will not take it off.
        button.onClick.AddListener(() => action());
    }

    public static bool IsNullOrEmpty(this string text)
    {
        return string.IsNullOrEmpty(text);
    }

    public static bool IsNOTNullOrEmpty(this string text)
    {
        return !string.IsNullOrEmpty(text);
    }

    public static Vector3 Add(this Vector3 vector, float x, float y, float z)
    {
        return new Vector3(vector.x + x, vector.y + y, vector.z + z);
    }
}
