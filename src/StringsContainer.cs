/*
 * Holds a list of named strings filled in the inspector; GetValue scans it and returns the value
 * of the first entry whose commonName matches, or null when none does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StringsContainer : MonoBehaviour
{
    public List<StringData> strings = new List<StringData>();

    public string GetValue(string name)
    {
        StringData result = strings.Where(s => s.commonName == name).FirstOrDefault();
        return result == null ? null : result.value;
    }

    [System.Serializable]
    public class StringData
    {
        public string commonName;
        public string value;
    }
}
