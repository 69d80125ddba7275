// Stand-in for the Unity engine: Application (runs as on an Android device, data kept in PROGRAM_DATA).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => false;

        public static string productName => "Program";

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PROGRAM_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program-data");
                }
                path = Path.GetFullPath(path).TrimEnd('/', '\\');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        // True for a scene the start registered (a scene in the build).
        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return SceneManagement.SceneManager.IsRegistered(levelName);
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }
}
