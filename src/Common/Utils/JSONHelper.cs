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

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
