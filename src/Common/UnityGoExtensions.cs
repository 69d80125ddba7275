// Component checks on game objects, called both as extensions and as UnityGoExtensions.HasComponent<T>(go).
using UnityEngine;

public static class UnityGoExtensions
{
    public static bool HasComponent<T>(this GameObject gameObject) where T : Component
    {
        return gameObject.GetComponent<T>() != null;
    }
}
