// Stand-in for the Unity engine: Instantiate's copying (object trees and serialized fields, by Unity's rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        // Creates an object with its parameterless constructor (any visibility), else uninitialised.
        internal static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original is null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                return CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(sourceRoot, map);
            root.m_Name = sourceRoot.m_Name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    if (pair.Key is Behaviour source)
                    {
                        ((Behaviour)pair.Value).m_Enabled = source.m_Enabled;
                    }
                    CopyFields(pair.Key, pair.Value, map, 0);
                    FillSerializedDefaults(pair.Value, 0);
                }
            }
            Transform rootTransform = root.m_Transform;
            Transform sourceTransform = sourceRoot.m_Transform;
            if (parent == null)
            {
                rootTransform.localPosition = setPose ? position : sourceTransform.position;
                rootTransform.m_LocalRotation = setPose ? rotation : sourceTransform.rotation;
            }
            else
            {
                rootTransform.m_Parent = parent;
                parent.m_Children.Add(rootTransform);
                if (setPose)
                {
                    rootTransform.position = position;
                    rootTransform.rotation = rotation;
                }
                else if (worldPositionStays)
                {
                    rootTransform.position = sourceTransform.position;
                    rootTransform.rotation = sourceTransform.rotation;
                }
            }
            if (parent == null || !parent.m_GameObject.m_IsAsset)
            {
                EngineHost.MakeLiveTree(root, parent == null ? SceneManagement.SceneManager.TargetScene : parent.m_GameObject.m_Scene);
                EngineHost.ActivateTree(root);
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.m_Name, source.m_Transform is RectTransform, true);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            Transform from = source.m_Transform;
            Transform to = copy.m_Transform;
            map[from] = to;
            if (from is RectTransform fromRect)
            {
                ((RectTransform)to).CopyRectFrom(fromRect);
            }
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            foreach (Component c in source.m_Components)
            {
                if (!(c is Transform))
                {
                    Component cc = (Component)NewInstance(c.GetType());
                    cc.m_GameObject = copy;
                    copy.m_Components.Add(cc);
                    map[c] = cc;
                }
            }
            foreach (Transform child in from.m_Children)
            {
                Transform childCopy = CopyTree(child.m_GameObject, map).m_Transform;
                childCopy.m_Parent = to;
                to.m_Children.Add(childCopy);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)NewInstance(original.GetType());
                // Null strings, arrays, lists and [Serializable] class fields stay null in this
                // copy, because FillSerializedDefaults is not run for assets. Unity's Instantiate
                // passes the object through its serializer and so gives them empty values.
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            }
            else
            {
                // Engine assets (Material, Mesh...) copy through their copy constructor when they have one.
                // Otherwise a shallow copy whose serialized fields (arrays, lists...) are then copied deeply.
                ConstructorInfo copyConstructor = original.GetType().GetConstructor(new Type[] { original.GetType() });
                if (copyConstructor != null)
                {
                    copy = (Object)copyConstructor.Invoke(new object[] { original });
                }
                else
                {
                    copy = original.ShallowCopy();
                    CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                }
                copy.m_InstanceID = 0;
            }
            copy.m_Name = original.m_Name + "(Clone)";
            if (copy is ScriptableObject)
            {
                EngineHost.CallMessage(copy, "Awake", null);
                EngineHost.CallMessage(copy, "OnEnable", null);
            }
            return copy;
        }

        // As Unity's serializer does for a new component or asset: null strings, arrays, lists and
        // [Serializable] class fields become empty values.
        internal static void FillSerializedDefaults(object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum)
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string))
                    {
                        value = "";
                    }
                    else if (type.IsArray)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else if (depth < MaxDepth)
                    {
                        value = NewInstance(type);
                    }
                    field.SetValue(target, value);
                }
                if (value != null && !type.IsArray && !(value is string) && !(value is IList) && !(type.IsValueType && type.Assembly == typeof(Object).Assembly) && depth < MaxDepth)
                {
                    FillSerializedDefaults(value, depth + 1);
                    if (type.IsValueType)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CloneValue(field.GetValue(source), map, depth));
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object unityObject)
            {
                return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Assembly == typeof(Object).Assembly))
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    // A null element of an array or list of a [Serializable] class stays null in
                    // this stub. Unity's serializer puts a new instance in its place.
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CloneValue(item, map, depth + 1));
                }
                return list;
            }
            // The copy keeps the value's runtime type. Unity's serializer, without
            // [SerializeReference], rebuilds the field as its declared type, so a derived instance
            // comes back as the base class there.
            object result = NewInstance(type);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        // Unity's rules: public or [SerializeField], not static, readonly, const or [NonSerialized], of a serializable type.
        private static List<FieldInfo> SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out List<FieldInfo> fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    if (IsSerializable(f.FieldType, true))
                    {
                        fields.Add(f);
                    }
                }
            }
            s_Fields[type] = fields;
            return fields;
        }

        private static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1)
            {
                return IsSerializable(t.GetElementType(), false);
            }
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0], false);
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }
    }
}
