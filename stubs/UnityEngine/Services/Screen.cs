// Stand-in for the Unity engine: Screen and SystemInfo (a 1280x720 phone screen, set by the host).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 1280;

        public static int height { get; internal set; } = 720;

        public static float dpi => 160f;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize => 4096;
    }
}
