// Stand-in for the Unity engine: Resources (assets the host registers by path; missing art is a blank placeholder).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out Object asset) && asset != null)
            {
                if (systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return prefab.GetComponent(systemTypeInstance);
                }
                if (asset is Texture2D texture && systemTypeInstance == typeof(Sprite))
                {
                    return Placeholder(path, systemTypeInstance, texture);
                }
                return null;
            }
            // Unity returns null for a path with no asset; here a sprite or texture request gets a
            // blank placeholder instead.
            if (systemTypeInstance == typeof(Sprite) || systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
            {
                return Placeholder(path, systemTypeInstance, null);
            }
            return null;
        }

        /// <summary>
        /// Does nothing here; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        /// <summary>
        /// Unity returns an AsyncOperation and frees unreferenced assets; this stub returns nothing
        /// and does nothing.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        // A sprite over a registered texture, or blank art for a path nobody registered; cached per path and type.
        private static Object Placeholder(string path, Type type, Texture2D texture)
        {
            string key = type.Name + ":" + path;
            if (placeholders.TryGetValue(key, out Object cached) && cached != null)
            {
                return cached;
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (texture == null)
            {
                texture = new Texture2D(4, 4);
                texture.name = name;
            }
            Object made = texture;
            if (type == typeof(Sprite))
            {
                made = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                made.name = name;
            }
            placeholders[key] = made;
            return made;
        }

        internal static void Register(string path, Object asset)
        {
            registered[path] = asset;
        }

        internal static void Reset()
        {
            registered.Clear();
            placeholders.Clear();
        }
    }
}
