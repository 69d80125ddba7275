// Collection helpers the game calls as extension methods.
using System.Collections.Generic;

public static class ListExtensions
{
    // A random element, or the default value of an empty list.
    public static T GetRandomItem<T>(this List<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static void AddOrReplace<K, V>(this Dictionary<K, V> dictionary, K key, V value)
    {
        dictionary[key] = value;
    }
}
