// Stand-in for the Unity engine: Debug (log lines go to stderr so stdout stays the screen output).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Messages go to stderr with a kind prefix, and DrawLine and DrawRay draw nothing, unlike
    /// Unity, which shows them in the Scene view.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("Log", string.Format(format, args));
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        private static void Write(string kind, object message)
        {
            Console.Error.WriteLine("[" + kind + "] " + (message == null ? "Null" : message.ToString()));
        }
    }
}
