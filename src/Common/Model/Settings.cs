// A set of named values (ints, floats, bools, strings) that can be turned into a serializable form and back.
using System;
using System.Collections.Generic;

namespace Common.Model
{
    /// <summary>
    /// This is the plain form of Settings: ToSerializableSettings fills it and
    /// FromSerializableSettings reads it back.
    /// </summary>
    [Serializable]
    public class SerializableSettings
    {
        public Dictionary<string, int> ints = new Dictionary<string, int>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<string, string> strings = new Dictionary<string, string>();
    }

    /// <summary>
    /// There are four separate stores by type, so the same key can hold an int and a string at once
    /// without clashing. Getters return the given default for a missing key instead of throwing.
    /// </summary>
    public class Settings
    {
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>
        /// Without the key, the default comes back; on an empty store, GetInt("x", 5) gives 5.
        /// </summary>
        public int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Indexer assignment adds a new key or overwrites an existing one; it never throws on a
        /// duplicate key.
        /// </summary>
        public void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetFloat(string key, float value)
        {
            floats[key] = value;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            bool value;
            return bools.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetBool(string key, bool value)
        {
            bools[key] = value;
        }

        public string GetString(string key, string defaultValue = null)
        {
            string value;
            return strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetString(string key, string value)
        {
            strings[key] = value;
        }

        /// <summary>
        /// With a null default, GetString cannot tell a stored null from a missing key; HasString
        /// can.
        /// </summary>
        public bool HasString(string key)
        {
            return strings.ContainsKey(key);
        }

        /// <summary>
        /// Each dictionary is copied, so later Set calls on this object do not show up in the
        /// returned form, and changes to the form do not show up here.
        /// </summary>
        public SerializableSettings ToSerializableSettings()
        {
            return new SerializableSettings
            {
                ints = new Dictionary<string, int>(ints),
                floats = new Dictionary<string, float>(floats),
                bools = new Dictionary<string, bool>(bools),
                strings = new Dictionary<string, string>(strings)
            };
        }

        /// <summary>
        /// serializableSettings itself must not be null. A null dictionary inside it is skipped by
        /// Append and leaves that store empty.
        /// </summary>
        public static Settings FromSerializableSettings(SerializableSettings serializableSettings)
        {
            Settings settings = new Settings();
            settings.Append(serializableSettings.ints, settings.ints);
            settings.Append(serializableSettings.floats, settings.floats);
            settings.Append(serializableSettings.bools, settings.bools);
            settings.Append(serializableSettings.strings, settings.strings);
            return settings;
        }

        /// <summary>
        /// All four stores are emptied; afterwards every getter returns its default.
        /// </summary>
        public void Clear()
        {
            ints.Clear();
            floats.Clear();
            bools.Clear();
            strings.Clear();
        }

        /// <summary>
        /// The other object's values win on shared keys, and keys found only here stay. For
        /// example, ints {a:1, b:2} merged with {b:5} give {a:1, b:5}.
        /// </summary>
        public void AppendSettingsFrom(Settings other)
        {
            Append(other.ints, ints);
            Append(other.floats, floats);
            Append(other.bools, bools);
            Append(other.strings, strings);
        }

        /// <summary>
        /// Copying pair by pair with the indexer makes later values overwrite earlier ones; a null
        /// source changes nothing.
        /// </summary>
        private void Append<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            if (from == null)
            {
                return;
            }
            foreach (KeyValuePair<string, T> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }
}
