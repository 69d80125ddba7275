// Dictionary and string helpers the game calls as extension methods.
using System.Collections.Generic;

public static class DictionaryExtensions
{
    /// <summary>
    /// A missing key returns defaultValue and is not added to the dictionary.
    /// </summary>
    public static V GetValue<K, V>(this Dictionary<K, V> dictionary, K key, V defaultValue)
    {
        V value;
        if (dictionary.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static void AddToValueOrCreate<K>(this Dictionary<K, int> dictionary, K key, int value = 1)
    {
        int current;
        dictionary.TryGetValue(key, out current);
        // A missing key reads as 0, so the first call stores value itself: counting one key three
        // times with the default step leaves 3.
        dictionary[key] = current + value;
    }
}

public static class StringParseExtensions
{
    /// <summary>
    /// Null, empty or non-numeric text, and numbers outside the int range, all give defaultValue.
    /// </summary>
    public static int ToInt(this string text, int defaultValue)
    {
        int value;
        if (int.TryParse(text, out value))
        {
            return value;
        }
        return defaultValue;
    }
}
