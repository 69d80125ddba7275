// Stand-in for the Unity engine: the player loop (frames, messages, object lifetime) as driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private sealed class DestroyEntry
        {
            internal Object m_Target;
            internal float m_Time;
        }

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<Component> s_Components = new List<Component>();
        private static readonly List<GameObject> s_Prefabs = new List<GameObject>();
        private static readonly List<DestroyEntry> s_DestroyQueue = new List<DestroyEntry>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool s_RegistryDirty;
        internal static int s_DeferActivation;

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Register(name, build);
        }

        public static void Frame()
        {
            int busyBefore = BusyWorkers();
            Time.Advance();
            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                Time.s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    CallAll("FixedUpdate");
                    try
                    {
                        Physics.Step(Time.fixedDeltaTime);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    CoroutineRunner.Run(CoroutinePhase.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            CallAll("Update");
            CoroutineRunner.Run(CoroutinePhase.Update);
            CallAll("LateUpdate");
            CoroutineRunner.Run(CoroutinePhase.EndOfFrame);
            ProcessDestroyQueue();
            SceneManager.CompletePending();
            Input.EndFrame();
            // Work the game queued on the thread pool this frame ends before the next frame, so runs repeat.
            DateTime limit = DateTime.UtcNow.AddSeconds(5);
            // Unity never waits on the thread pool between frames. This wait gives up after five
            // seconds, so any work still running then carries over into the next frame.
            while ((System.Threading.ThreadPool.PendingWorkItemCount > 0 || BusyWorkers() > busyBefore) && DateTime.UtcNow < limit)
            {
                System.Threading.Thread.Sleep(1);
            }
        }

        static int BusyWorkers()
        {
            System.Threading.ThreadPool.GetMaxThreads(out int max, out int io);
            System.Threading.ThreadPool.GetAvailableThreads(out int available, out io);
            return max - available;
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - 1e-4f;
            while (Time.unscaledTime < end)
            {
                Frame();
            }
        }

        public static void Reset()
        {
            // The live objects go as a scene unload takes them, with OnDisable and OnDestroy.
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_GameObjects)
            {
                MarkDestroyed(go);
            }
            foreach (GameObject go in s_Prefabs)
            {
                MarkDestroyed(go);
            }
            s_GameObjects.Clear();
            s_Components.Clear();
            s_Prefabs.Clear();
            s_DestroyQueue.Clear();
            s_RegistryDirty = false;
            s_DeferActivation = 0;
            CoroutineRunner.Reset();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Random.Reset();
        }

        public static GameObject MakePrefab(GameObject go)
        {
            Transform t = go.transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            MakeAssetTree(go);
            s_Prefabs.Add(go);
            return go;
        }

        public static GameObject NewPrefab(string name, params Type[] components)
        {
            GameObject.s_CreatingAsset = true;
            GameObject go;
            try
            {
                go = new GameObject(name, components);
            }
            finally
            {
                GameObject.s_CreatingAsset = false;
            }
            s_Prefabs.Add(go);
            return go;
        }

        public static void Broadcast(string message, object arg = null)
        {
            foreach (Component c in LiveComponents().ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    CallMessage(mb, message, arg);
                }
            }
        }

        // ---- registry of live scene objects ----

        internal static void Register(GameObject go)
        {
            s_GameObjects.Add(go);
            foreach (Component c in go.m_Components)
            {
                s_Components.Add(c);
            }
        }

        internal static void Register(Component c)
        {
            s_Components.Add(c);
        }

        internal static List<GameObject> LiveGameObjects()
        {
            Compact();
            return s_GameObjects;
        }

        internal static List<Component> LiveComponents()
        {
            Compact();
            return s_Components;
        }

        internal static void MarkRegistryDirty()
        {
            s_RegistryDirty = true;
        }

        private static void Compact()
        {
            if (s_RegistryDirty)
            {
                s_RegistryDirty = false;
                s_GameObjects.RemoveAll(go => go.m_Destroyed || go.m_IsAsset);
                s_Components.RemoveAll(c => c.m_Destroyed || c.m_GameObject.m_IsAsset);
            }
        }

        internal static void MakeAssetTree(GameObject go)
        {
            go.m_IsAsset = true;
            go.m_Scene = null;
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb)
                {
                    CoroutineRunner.Stop(mb, null);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                MakeAssetTree(child.m_GameObject);
            }
            s_RegistryDirty = true;
        }

        internal static void MakeLiveTree(GameObject go, SceneData scene)
        {
            go.m_IsAsset = false;
            go.m_Scene = scene;
            Register(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                MakeLiveTree(child.m_GameObject, scene);
            }
        }

        internal static void SetSceneTree(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                SetSceneTree(child.m_GameObject, scene);
            }
        }

        // ---- messages and activation ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        internal static bool CallMessage(Object target, string name, object arg)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                object[] args = null;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 1)
                {
                    Type p = parameters[0].ParameterType;
                    args = new object[] { arg == null && p.IsValueType ? Activator.CreateInstance(p) : arg };
                }
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void ActivateTree(GameObject go)
        {
            if (s_DeferActivation > 0 || go.m_IsAsset || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                ActivateComponent(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_Parent == go.m_Transform)
                {
                    ActivateTree(child.m_GameObject);
                }
            }
        }

        internal static void ActivateComponent(Component c)
        {
            if (s_DeferActivation > 0 || !(c is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject.m_IsAsset || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake", null);
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                CallMessage(mb, "OnEnable", null);
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    CoroutineRunner.Stop(mb, null);
                    if (mb.m_EnableCalled)
                    {
                        mb.m_EnableCalled = false;
                        CallMessage(mb, "OnDisable", null);
                    }
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    DeactivateTree(child.m_GameObject);
                }
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value)
            {
                return;
            }
            b.m_Enabled = value;
            if (!(b is MonoBehaviour mb))
            {
                return;
            }
            if (value)
            {
                ActivateComponent(mb);
            }
            else if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                CallMessage(mb, "OnDisable", null);
            }
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<MonoBehaviour> pending = new List<MonoBehaviour>();
                foreach (Component c in LiveComponents())
                {
                    if (c is MonoBehaviour mb && !mb.m_Started && mb.m_EnableCalled)
                    {
                        pending.Add(mb);
                    }
                }
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (MonoBehaviour mb in pending)
                {
                    if (!mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
                    {
                        mb.m_Started = true;
                        CallMessage(mb, "Start", null);
                    }
                }
            }
        }

        private static void CallAll(string message)
        {
            foreach (Component c in LiveComponents().ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed && FindMethod(mb.GetType(), message) != null)
                {
                    CallMessage(mb, message, null);
                }
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float time)
        {
            s_DestroyQueue.Add(new DestroyEntry { m_Target = obj, m_Time = time });
        }

        private static void ProcessDestroyQueue()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (DestroyEntry entry in s_DestroyQueue.ToArray())
                {
                    if (entry.m_Time <= Time.time + 1e-5f)
                    {
                        s_DestroyQueue.Remove(entry);
                        DestroyNow(entry.m_Target);
                        any = true;
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.m_IsAsset)
                {
                    Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                    return;
                }
                if (go.activeInHierarchy)
                {
                    DeactivateTree(go);
                }
                SendDestroy(go);
                Transform t = go.m_Transform;
                if (t.m_Parent != null)
                {
                    t.m_Parent.m_Children.Remove(t);
                }
                MarkDestroyed(go);
                s_RegistryDirty = true;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                if (c.m_GameObject.m_IsAsset)
                {
                    Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    CoroutineRunner.Stop(mb, null);
                    if (mb.m_EnableCalled)
                    {
                        mb.m_EnableCalled = false;
                        CallMessage(mb, "OnDisable", null);
                    }
                    if (mb.m_Awoken)
                    {
                        CallMessage(mb, "OnDestroy", null);
                    }
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                s_RegistryDirty = true;
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    CallMessage(obj, "OnDisable", null);
                    CallMessage(obj, "OnDestroy", null);
                }
                obj.m_Destroyed = true;
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                {
                    CallMessage(mb, "OnDestroy", null);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                SendDestroy(child.m_GameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                MarkDestroyed(child.m_GameObject);
            }
        }
    }
}
