// Stand-in for the Unity engine: Material and Shader (named shaders, a real property store, nothing compiled).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Shader m_Shader;
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Name = source.m_Name;
            m_Shader = source.m_Shader;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return m_Colors.TryGetValue(name, out Color value) ? value : Color.clear;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return m_Textures.TryGetValue(name, out Texture value) ? value : null;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
        private static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();

        private Shader(string name)
        {
            m_Name = name;
        }

        // Any name is found: there is nothing to compile, so every shader exists.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_GlobalFloats[name] = value;
        }

        public static float GetGlobalFloat(string name)
        {
            return s_GlobalFloats.TryGetValue(name, out float value) ? value : 0f;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_GlobalVectors[name] = value;
        }

        public static Vector4 GetGlobalVector(string name)
        {
            return s_GlobalVectors.TryGetValue(name, out Vector4 value) ? value : Vector4.zero;
        }
    }
}
