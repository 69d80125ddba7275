// The start: registers the scenes, loads the title screen, runs frames and reads one typed command a line.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Registers the scenes, loads the scene named by the first argument or else Scenes.First, and
    /// runs the engine once. It then executes one command per input line until "quit" or end of
    /// input, and finally broadcasts OnApplicationQuit.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register();
            SceneManager.LoadScene(args.Length > 0 ? args[0] : Scenes.First);
            EngineHost.Run(0.5f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with "#" are skipped and not echoed.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Console.WriteLine(Commands.Run(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            EngineHost.Broadcast("OnApplicationQuit");
        }

        public static float Number(string text)
        {
            // Invariant culture parses "1.5" the same in every locale; text that isn't a number
            // throws.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
