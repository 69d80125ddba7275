// Stand-in for the Unity engine: Object (fake null, names, instance ids, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public class Object
    {
        private static int s_NextInstanceID;

        internal string m_Name = "";
        internal int m_InstanceID;
        internal bool m_Destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public int GetInstanceID()
        {
            if (m_InstanceID == 0)
            {
                m_InstanceID = --s_NextInstanceID;
            }
            return m_InstanceID;
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (otherObject is null && other != null)
            {
                return false;
            }
            return CompareBaseObjects(this, otherObject);
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return CompareBaseObjects(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !CompareBaseObjects(a, b);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            // A zero or negative delay queues the destroy for the current time, which is when
            // Time.time reads in the fixed step while inside it.
            if (obj)
            {
                EngineHost.QueueDestroy(obj, Time.time + t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                EngineHost.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // For a child object this stub moves its whole root tree without a message, whereas
            // Unity logs a warning that DontDestroyOnLoad only works for root objects.
            GameObject go = target as GameObject;
            if (target is Component component)
            {
                go = component.gameObject;
            }
            if (go && !go.m_IsAsset)
            {
                EngineHost.SetSceneTree(go.transform.root.gameObject, SceneManagement.SceneManager.DontDestroyScene);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in FindAll(typeof(T), true))
            {
                result.Add((T)found);
            }
            return result.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = FindAll(type, false);
            return found.Count > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindAll(type, true).ToArray();
        }

        private static List<Object> FindAll(Type type, bool all)
        {
            List<Object> result = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in EngineHost.LiveGameObjects())
                {
                    if (go.activeInHierarchy)
                    {
                        result.Add(go);
                        if (!all)
                        {
                            return result;
                        }
                    }
                }
            }
            foreach (Component c in EngineHost.LiveComponents())
            {
                if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
                {
                    result.Add(c);
                    if (!all)
                    {
                        return result;
                    }
                }
            }
            return result;
        }

        internal static List<T> AllLive<T>() where T : Component
        {
            List<T> result = new List<T>();
            foreach (Component c in EngineHost.LiveComponents())
            {
                if (c is T t && c.gameObject.activeInHierarchy)
                {
                    result.Add(t);
                }
            }
            return result;
        }
    }
}
