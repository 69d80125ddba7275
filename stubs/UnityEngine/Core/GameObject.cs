// Stand-in for the Unity engine: GameObject (hierarchy, active state, components, messages).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Only Cube and Plane exist here. Unity also offers Sphere, Capsule, Cylinder and Quad.
    /// </summary>
    public enum PrimitiveType
    {
        Cube = 3,
        Plane = 4
    }

    public sealed class GameObject : Object
    {
        internal static bool s_CreatingAsset;

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal SceneData m_Scene;
        private int m_Layer;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_IsAsset = s_CreatingAsset;
            AttachTransform(rect ? new RectTransform() : new Transform());
            if (!m_IsAsset)
            {
                m_Scene = SceneManager.TargetScene;
                EngineHost.Register(this);
            }
            foreach (Type type in components)
            {
                if (type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool rect, bool asset)
        {
            m_Name = name;
            m_IsAsset = asset;
            AttachTransform(rect ? new RectTransform() : new Transform());
        }

        private void AttachTransform(Transform t)
        {
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now)
            {
                EngineHost.ActivateTree(this);
            }
            else if (was && !now)
            {
                EngineHost.DeactivateTree(this);
            }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any integer is stored here. Unity logs an error for a layer outside the range 0 to
            // 31.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here. Unity throws for a tag that is not defined in its tag
            // manager.
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public Scene scene
        {
            get { return new Scene(m_Scene); }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectInChildren(child.m_GameObject, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy)
                {
                    T found = t.m_GameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                {
                    EnsureRectTransform();
                    return m_Transform;
                }
                Debug.LogError("Can't add component '" + type.Name + "' to " + m_Name + " because such a component is already added.");
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            if (NeedsRectTransform(type))
            {
                EnsureRectTransform();
            }
            Component c = (Component)Cloner.NewInstance(type);
            Cloner.FillSerializedDefaults(c, 0);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset)
            {
                EngineHost.Register(c);
                if (activeInHierarchy)
                {
                    EngineHost.ActivateComponent(c);
                }
            }
            return c;
        }

        private static bool NeedsRectTransform(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.UI" || t == typeof(Canvas))
                {
                    return true;
                }
            }
            return false;
        }

        private void EnsureRectTransform()
        {
            Transform old = m_Transform;
            if (old is RectTransform)
            {
                return;
            }
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = rt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            rt.localPosition = old.m_LocalPosition;
            old.m_Destroyed = true;
            EngineHost.MarkRegistryDirty();
            if (!m_IsAsset)
            {
                EngineHost.Register(rt);
            }
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            Mesh mesh = new Mesh();
            mesh.name = type.ToString();
            if (type == PrimitiveType.Cube)
            {
                // Six faces of a unit cube centred on the origin, four vertices each.
                Vector3[] normals = { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
                List<Vector3> vertices = new List<Vector3>();
                List<Vector3> vertexNormals = new List<Vector3>();
                List<Vector2> uv = new List<Vector2>();
                List<int> triangles = new List<int>();
                foreach (Vector3 n in normals)
                {
                    Vector3 u = new Vector3(n.y, n.z, n.x);
                    Vector3 v = Vector3.Cross(n, u);
                    int first = vertices.Count;
                    vertices.Add((n - u - v) * 0.5f);
                    vertices.Add((n - u + v) * 0.5f);
                    vertices.Add((n + u + v) * 0.5f);
                    vertices.Add((n + u - v) * 0.5f);
                    for (int i = 0; i < 4; i++)
                    {
                        vertexNormals.Add(n);
                    }
                    uv.Add(new Vector2(0f, 0f));
                    uv.Add(new Vector2(0f, 1f));
                    uv.Add(new Vector2(1f, 1f));
                    uv.Add(new Vector2(1f, 0f));
                    triangles.AddRange(new int[] { first, first + 2, first + 1, first, first + 3, first + 2 });
                }
                mesh.vertices = vertices.ToArray();
                mesh.normals = vertexNormals.ToArray();
                mesh.uv = uv.ToArray();
                mesh.triangles = triangles.ToArray();
            }
            else
            {
                // A 10 x 10 plane in XZ facing up.
                mesh.vertices = new Vector3[] { new Vector3(-5f, 0f, -5f), new Vector3(-5f, 0f, 5f), new Vector3(5f, 0f, 5f), new Vector3(5f, 0f, -5f) };
                mesh.normals = new Vector3[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
                mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
                // This plane has only four vertices and two triangles. Unity's built-in plane is a
                // 10 x 10 grid of 121 vertices.
                mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            }
            mesh.RecalculateBounds();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            if (type == PrimitiveType.Cube)
            {
                go.AddComponent<BoxCollider>();
            }
            else
            {
                go.AddComponent<MeshCollider>().sharedMesh = mesh;
            }
            return go;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy || m_IsAsset)
            {
                return;
            }
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    received |= EngineHost.CallMessage(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
