// Shared test helpers: start the game's scenes in a fresh engine and data folder, read the screen.
using System;
using System.IO;
using Common.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Game
{
    public static StateMachineManager Start()
    {
        string data = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
        return Restart();
    }

    // A new start on the same data folder, at the title. The world store is one object for the
    // whole process: a new process starts with it empty.
    public static StateMachineManager Restart()
    {
        EngineHost.Reset();
        WorldPlayerPrefs.get.Clear();
        Host.Scenes.Register();
        SceneManager.LoadScene("Title");
        EngineHost.Run(0.2f);
        return Manager.Get<StateMachineManager>();
    }

    // From the title to gameplay in the first world, as a player gets there.
    public static StateMachineManager Play()
    {
        StateMachineManager machine = Start();
        Run("click Play");
        Run("tap 400 300");
        EngineHost.Run(3f);
        return machine;
    }

    // Leaves the first-run pages a first play in the first world shows, as a player pages through them.
    public static void ClosePages()
    {
        for (int i = 0; i < 5 && Manager.Get<StateMachineManager>().currentState is Menu.MultiPageTutorialState; i++)
        {
            Run("click rightButton");
        }
    }

    public static string Screen()
    {
        return Host.Commands.Screen();
    }

    public static string Run(string command)
    {
        return Host.Commands.Run(command);
    }
}
