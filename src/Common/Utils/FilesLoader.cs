// Reads and writes the game's save files in the current world's folder.
using System.IO;

namespace Common.Utils
{
    public class FilesLoader
    {
        private const string WORLD_PLAYER_PREFS_FILE = "worldplayerprefs.json";

        /// <summary>
        /// The folder is created first so a new world can be written. With backup on, the old file
        /// is copied over any earlier .bak, so only one backup is kept.
        /// </summary>
        public void SaveWorldPlayerPrefsJSONText(string jsonText, bool backup)
        {
            Directory.CreateDirectory(WorldSupervisor.directory);
            string path = Path.Combine(WorldSupervisor.directory, WORLD_PLAYER_PREFS_FILE);
            if (backup && File.Exists(path))
            {
                File.Copy(path, path + ".bak", true);
            }
            File.WriteAllText(path, jsonText);
        }

        public string LoadWorldPlayerPrefsJSONText()
        {
            string path = Path.Combine(WorldSupervisor.directory, WORLD_PLAYER_PREFS_FILE);
            // A missing file gives null, not empty text, so callers must handle null.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
