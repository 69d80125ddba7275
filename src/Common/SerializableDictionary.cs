// A dictionary that JsonUtility can write and read: kept as parallel key and value lists.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The live data is the dictionary. The two lists are filled only around serialization, through the
/// ISerializationCallbackReceiver callbacks.
/// </summary>
[Serializable]
public class SerializableDictionary<K, V> : ISerializationCallbackReceiver
{
    [SerializeField]
    private List<K> keys = new List<K>();
    [SerializeField]
    private List<V> values = new List<V>();

    [NonSerialized]
    private Dictionary<K, V> dictionary = new Dictionary<K, V>();

    public V this[K key]
    {
        // Reading a missing key throws KeyNotFoundException, so check Contains first.
        get { return dictionary[key]; }
        set { dictionary[key] = value; }
    }

    public bool Contains(K key)
    {
        return dictionary.ContainsKey(key);
    }

    /// <summary>
    /// This is the live dictionary, not a copy; changes made to it change this object.
    /// </summary>
    public Dictionary<K, V> GetDict()
    {
        return dictionary;
    }

    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<K, V> pair in dictionary)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        dictionary = new Dictionary<K, V>();
        // Only as many pairs as the shorter list are read, and a repeated key keeps its last
        // value. Keys [a, b, a] with values [1, 2, 3] give a=3, b=2.
        for (int i = 0; i < Mathf.Min(keys.Count, values.Count); i++)
        {
            dictionary[keys[i]] = values[i];
        }
    }
}
