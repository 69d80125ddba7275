// JSON text of the game's data objects (their public fields), read and written with Newtonsoft.Json.
using Newtonsoft.Json;

namespace Common.Utils
{
    public static class JSONHelper
    {
        public static string ToJSON(object value, int depth, bool indented)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }

        // Text that is not such JSON (a cut or damaged file) gives the type's default, null for objects.
        public static T Deserialize<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }

        // An array as {"Items":[...]} through JsonUtility, so the items' serialization callbacks run.
        public static T[] FromJson<T>(string json)
        {
            Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper != null && wrapper.Items != null ? wrapper.Items : new T[0];
        }

        public static string ToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return UnityEngine.JsonUtility.ToJson(wrapper);
        }

        [System.Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
