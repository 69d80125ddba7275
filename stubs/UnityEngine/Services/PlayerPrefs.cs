// Stand-in for the Unity engine: PlayerPrefs (kept in a JSON file in the persistent data folder).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null;
                    store ??= new Store();
                }
                return store;
            }
        }

        /// <summary>
        /// Each setter writes the whole file at once, while Unity holds changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Data.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Data.strings[key] = value ?? "";
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Data.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Data.floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        /// <summary>
        /// The emptied store goes to disk at once here; Unity leaves that to Save or quitting.
        /// </summary>
        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        public static void Save()
        {
            string path = FilePath;
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(Data, Formatting.Indented));
            File.Move(temp, path, true);
        }

        internal static void Reset()
        {
            store = null;
        }
    }
}
