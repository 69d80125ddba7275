// Stand-in for the Unity engine: JsonUtility (Newtonsoft.Json with Unity's serialization rules).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            MaxDepth = 64
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            UnityContractResolver.depth = 0;
            return JsonConvert.SerializeObject(obj, obj.GetType(), prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object target = UnityContractResolver.Create(type);
            Populate(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            // Unity first throws ArgumentException when the target is an engine object other than
            // a MonoBehaviour or ScriptableObject; this stub populates any object.
            Populate(json, objectToOverwrite);
        }

        private static void Populate(string json, object target)
        {
            try
            {
                JsonSerializer.Create(settings).Populate(new JsonTextReader(new System.IO.StringReader(json)), target);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    // Unity's rules: public and [SerializeField] instance fields (base classes first), no properties,
    // no [NonSerialized], readonly or const fields; only field types Unity can serialize.
    internal class UnityContractResolver : DefaultContractResolver
    {
        [ThreadStatic]
        internal static int depth;

        private static readonly ObjectReferenceConverter objectReference = new ObjectReferenceConverter();

        internal static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // Every class or struct is written as its fields, even one that derives from a collection.
        protected override JsonContract CreateContract(Type objectType)
        {
            if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType == typeof(object)
                || ElementType(objectType) != null)
            {
                // Primitives, strings and one-dimensional arrays or lists keep Newtonsoft's own
                // contracts, so ToJson on a top-level array or list writes it directly, such as
                // [1,2], where Unity's ToJson writes {} for one.
                return base.CreateContract(objectType);
            }
            JsonContract contract = CreateObjectContract(objectType);
            if (typeof(Object).IsAssignableFrom(objectType))
            {
                // Through this converter a UnityEngine.Object, even one passed straight to ToJson,
                // is written as {"instanceID":id}; Unity writes the fields of a MonoBehaviour or
                // ScriptableObject and throws ArgumentException for other engine types.
                contract.Converter = objectReference;
            }
            return contract;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            contract.DefaultCreator = () => Create(objectType);
            contract.DefaultCreatorNonPublic = false;
            contract.OnSerializingCallbacks.Add((o, c) => depth++);
            contract.OnSerializedCallbacks.Add((o, c) => depth--);
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var hierarchy = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t))
                {
                    break;
                }
                hierarchy.Insert(0, t);
            }
            var properties = new List<JsonProperty>();
            foreach (Type t in hierarchy)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool chosen = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (!chosen || field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || !IsSerializable(field.FieldType)
                        || properties.Any(p => p.PropertyName == field.Name))
                    {
                        continue;
                    }
                    JsonProperty property = CreateProperty(field, memberSerialization);
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.ValueProvider = new DefaultingValueProvider(property.ValueProvider, field.FieldType);
                    if (typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        property.Converter = objectReference;
                    }
                    properties.Add(property);
                }
            }
            return properties;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type == typeof(string) || type.IsEnum || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            if (type.IsAbstract || type.IsInterface || type.IsArray || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                return true;
            }
            string ns = type.Namespace ?? "";
            return type.IsDefined(typeof(SerializableAttribute), false) && ns != "System" && !ns.StartsWith("System.");
        }

        // The element type of a one-dimensional array or a List<T>, else null.
        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        // Unity writes a null string as "", a null list or array as empty, a null serializable class as
        // one with default values, and a null object reference as instanceID 0; it stops at a depth of 10.
        private class DefaultingValueProvider : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            public DefaultingValueProvider(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (depth >= 10 && !type.IsValueType && type != typeof(string) && !typeof(Object).IsAssignableFrom(type))
                {
                    return null;
                }
                if (value != null)
                {
                    return value;
                }
                if (type == typeof(string))
                {
                    return "";
                }
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return ObjectReferenceConverter.NullReference;
                }
                return Create(type);
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }
    }

    // An object reference is written as {"instanceID":id} and read back to the live object with that id.
    internal class ObjectReferenceConverter : JsonConverter
    {
        internal static readonly object NullReference = new object();

        private static readonly Dictionary<int, WeakReference<Object>> written = new Dictionary<int, WeakReference<Object>>();

        public override bool CanConvert(Type objectType)
        {
            return typeof(Object).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            int id = 0;
            if (value is Object obj && obj != null)
            {
                id = obj.GetInstanceID();
                lock (written)
                {
                    written[id] = new WeakReference<Object>(obj);
                }
            }
            writer.WriteStartObject();
            writer.WritePropertyName("instanceID");
            writer.WriteValue(id);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            int id = token.Type == JTokenType.Object ? (int?)token["instanceID"] ?? 0 : 0;
            Object found = null;
            lock (written)
            {
                if (id != 0 && written.TryGetValue(id, out WeakReference<Object> reference))
                {
                    reference.TryGetTarget(out found);
                }
            }
            return found != null && objectType.IsInstanceOfType(found) ? found : null;
        }
    }
}
