// Stand-in for the Unity engine: RenderSettings and Gizmos (settings kept, nothing drawn).
namespace UnityEngine
{
    public static class RenderSettings
    {
        // A scene starts with Unity's default procedural sky.
        public static Material skybox { get; set; } = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
