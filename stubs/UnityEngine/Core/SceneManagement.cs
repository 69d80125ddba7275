// Stand-in for the Unity engine: scenes (SceneManager, Scene, LoadSceneMode); a scene is a registered builder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string m_Name;
        internal bool m_Loaded;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data == null ? null : m_Data.m_Name; }
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.m_Loaded; }
        }

        public bool IsValid()
        {
            return m_Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineHost.LiveGameObjects())
            {
                if (go.m_Scene == m_Data && go.m_Transform.m_Parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Data == b.m_Data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Data != b.m_Data;
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && scene.m_Data == m_Data;
        }

        public override int GetHashCode()
        {
            return m_Data == null ? 0 : m_Data.GetHashCode();
        }
    }

    public static class SceneManager
    {
        private sealed class PendingOperation
        {
            internal string m_Name;
            internal LoadSceneMode m_Mode;
            internal SceneData m_Unload;
            internal AsyncOperation m_Operation;
        }

        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<PendingOperation> s_Pending = new List<PendingOperation>();
        private static SceneData s_Active;
        private static SceneData s_Building;
        private static SceneData s_DontDestroy;

        // The scene that new GameObjects go to: the one being built, else the active one.
        internal static SceneData TargetScene
        {
            get { return s_Building ?? ActiveScene; }
        }

        // Before any scene is loaded, objects go to an unnamed scene, as in a new Unity scene.
        private static SceneData ActiveScene
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData { m_Name = "", m_Loaded = true };
                    s_Loaded.Add(s_Active);
                }
                return s_Active;
            }
        }

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (s_DontDestroy == null)
                {
                    s_DontDestroy = new SceneData { m_Name = "DontDestroyOnLoad", m_Loaded = true };
                }
                return s_DontDestroy;
            }
        }

        internal static void Register(string name, Action build)
        {
            s_Builders[name] = build;
        }

        internal static bool IsRegistered(string name)
        {
            return s_Builders.ContainsKey(name);
        }

        internal static void Reset()
        {
            s_Builders.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_Building = null;
            s_DontDestroy = null;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            // This stub builds the scene at once, before LoadScene returns, whereas Unity finishes
            // a LoadScene call in the next frame.
            Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            PendingOperation pending = new PendingOperation { m_Name = sceneName, m_Mode = mode, m_Operation = new AsyncOperation() };
            s_Pending.Add(pending);
            return pending.m_Operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || s_Loaded.Count < 2)
            {
                Debug.LogError(scene.IsValid() ? "Unloading the last loaded scene " + scene.name + " is not supported." : "Scene to unload is invalid");
                return null;
            }
            PendingOperation pending = new PendingOperation { m_Unload = scene.m_Data, m_Operation = new AsyncOperation() };
            s_Pending.Add(pending);
            return pending.m_Operation;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.m_Data == s_DontDestroy)
            {
                return false;
            }
            s_Active = scene.m_Data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData data in s_Loaded)
            {
                if (data.m_Name == name)
                {
                    return new Scene(data);
                }
            }
            return new Scene(null);
        }

        // Runs the queued async loads and unloads; called at the end of a frame.
        internal static void CompletePending()
        {
            foreach (PendingOperation pending in s_Pending.ToArray())
            {
                if (!pending.m_Operation.allowSceneActivation)
                {
                    // As in Unity, progress stops at 0.9 while activation is held back, and the
                    // load or unload stays queued for a later frame.
                    pending.m_Operation.m_Progress = 0.9f;
                    continue;
                }
                s_Pending.Remove(pending);
                if (pending.m_Unload != null)
                {
                    Unload(pending.m_Unload);
                }
                else
                {
                    Load(pending.m_Name, pending.m_Mode);
                }
                pending.m_Operation.Complete();
            }
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                // Only scenes in s_Loaded are unloaded, so the DontDestroyOnLoad scene, which is
                // never added there, keeps its objects, as in Unity.
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    Unload(old);
                }
            }
            SceneData scene = new SceneData { m_Name = sceneName };
            s_Loaded.Add(scene);
            // An additive load becomes active only when no scene is active yet, so in single mode
            // the new scene is active because every old one was unloaded just before.
            if (s_Active == null)
            {
                s_Active = scene;
            }
            SceneData previous = s_Building;
            s_Building = scene;
            EngineHost.s_DeferActivation++;
            try
            {
                s_Builders[sceneName]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                EngineHost.s_DeferActivation--;
                s_Building = previous;
            }
            scene.m_Loaded = true;
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                EngineHost.ActivateTree(root);
            }
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                EngineHost.DestroyNow(root);
            }
            scene.m_Loaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            }
        }
    }
}
