// Stand-in for the Unity engine: the host's hooks into the services (resources, input, screen size).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static void RegisterResource(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.SetTouches(touches);
        }

        // The project's layer names, as Unity's Tags and Layers settings hold them.
        public static void SetLayerName(int layer, string name)
        {
            LayerMask.SetLayerName(layer, name);
        }

        public static void SetMouse(Vector2 position, bool down)
        {
            Input.SetMouse(position, down);
        }

        public static void SetAxis(string name, float value)
        {
            Input.SetAxis(name, value);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        public static void ScreenSize(int w, int h)
        {
            Screen.width = w;
            Screen.height = h;
        }
    }
}
