/*
 * Checks what survives a quit and a restart on the same data folder. This covers timers kept in
 * PlayerPrefs, the per-world store WorldPlayerPrefs whose file sits under
 * WorldSupervisor.directory, saves that run on a gameplay timer and on pause, and per-world coins,
 * pets and buildings. Restart broadcasts the quit first so the game saves, then runs an optional
 * edit of the saved data before starting again.
 */
using System.IO;
using System.Linq;
using Common.Managers;
using Equipment;
using Gameplay;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests
{
    // Quits as the start does and starts again on the same data folder.
    static StateMachineManager Restart(System.Action whileClosed = null)
    {
        EngineHost.Broadcast("OnApplicationQuit");
        // Runs after the quit has saved, so any edit here stands for what changed while the game
        // was closed.
        whileClosed?.Invoke();
        return Game.Restart();
    }

    [Fact]
    public void TimersRunAtZeroAndSavedOnesComeBackAfterARestartBackgroundOnesCountingWhileClosed()
    {
        Game.Start();
        Manager.Get<GameCallbacksManager>().GameplayStarted();
        TimerManager timers = Manager.Get<TimerManager>();
        int finished = 0;
        timers.SetTimer("promo", 3f);
        timers.SubscribeToTimerFinishedOneShot("promo", () => finished++);
        // The timers are set with different flags: building and field come back after the restart,
        // and only field, the one with both flags true, also loses the 30 s spent closed.
        timers.SetTimer("building", 10f, false, true);
        timers.SetTimer("field", 100f, true, true);
        // Timers still count with time scale at zero: promo ends at 3 s, and building has 10 − 4.1
        // = 5.9 s left.
        Time.timeScale = 0f;
        EngineHost.Run(3.1f);
        Assert.Equal(1, finished);
        EngineHost.Run(1f);
        // A one-shot subscriber is called once and not again.
        Assert.Equal(1, finished);
        Assert.InRange(timers.GetTimeLeft("building"), 5.8f, 6f);

        // The quit saves the timers with the time of saving; the game stays closed for 30 s.
        Restart(() =>
        {
            // The saved timers are a JSON object whose savedTimers array holds each timer's
            // savedTime.
            JObject saved = JObject.Parse(PlayerPrefs.GetString("TIMERS_SAVED"));
            foreach (JToken timer in saved["savedTimers"])
            {
                timer["savedTime"] = (double)timer["savedTime"] - 30;
            }
            PlayerPrefs.SetString("TIMERS_SAVED", saved.ToString());
        });
        timers = Manager.Get<TimerManager>();
        // The start ran 0.2 s since; the background timer lost the 30 s too.
        Assert.InRange(timers.GetTimeLeft("building"), 5.6f, 5.8f);
        // Field had 100 − 4.1 = 95.9 s left at the quit; minus 30 s closed and about 0.2 s of
        // start-up, that leaves about 65.7.
        Assert.InRange(timers.GetTimeLeft("field"), 65.6f, 65.8f);
        // Promo had already finished before the quit and does not come back.
        Assert.False(timers.TimerExists("promo"));
    }

    [Fact]
    public void GameplayCallbacksSaveTheWorldFrequentlyOnATimerAndOnPauseOnlyWhileGameplayRuns()
    {
        Game.Start();
        GameCallbacksManager callbacks = Manager.Get<GameCallbacksManager>();
        WorldSupervisor.directory = Path.Combine(Application.persistentDataPath, "world");
        string file = Path.Combine(WorldSupervisor.directory, "worldplayerprefs.json");
        WorldPlayerPrefs.get.Clear();
        // Before GameplayStarted, neither 31 s nor a pause writes the world file.
        EngineHost.Run(31f);
        EngineHost.Broadcast("OnApplicationPause", true);
        Assert.False(File.Exists(file));

        callbacks.GameplayStarted();
        // Starting gameplay also fills the quest manager's first queue, two quests here.
        Assert.Equal(2, Manager.Get<QuestManager>().initialQuestQueue.Count);
        EngineHost.Run(29f);
        // At 29 s into gameplay nothing is saved; by 30.1 s the timed save has written the file.
        Assert.False(WorldPlayerPrefs.get.HasString(PassiveResourceGeneratorsManager.SAVED_KEY_LIST_KEY));
        EngineHost.Run(1.1f);
        Assert.Contains(PassiveResourceGeneratorsManager.SAVED_KEY_LIST_KEY, File.ReadAllText(file));

        File.Delete(file);
        // Resuming does not save; only pausing again rewrites the deleted file.
        EngineHost.Broadcast("OnApplicationPause", false);
        Assert.False(File.Exists(file));
        EngineHost.Broadcast("OnApplicationPause", true);
        Assert.Contains(PassiveResourceGeneratorsManager.SAVED_KEY_LIST_KEY, File.ReadAllText(file));
    }

    // A world file cut short is left unread, with an error logged, and the world starts.
    [Fact]
    public void ACutWorldFileIsLeftAndTheWorldStarts()
    {
        Game.Start();
        string folder = Path.Combine(Application.persistentDataPath, "Green Island");
        Directory.CreateDirectory(folder);
        // The JSON breaks off inside a key, so it cannot be parsed.
        File.WriteAllText(Path.Combine(folder, "worldplayerprefs.json"), "{\n  \"ints\": {},\n  \"strings\": {\n    \"quests.saved");
        StringWriter log = new StringWriter();
        TextWriter stderr = System.Console.Error;
        // Console.Error is captured so the logged error can be read, then restored once the world
        // has loaded.
        System.Console.SetError(log);
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(3f);
        System.Console.SetError(stderr);
        Assert.Contains("[Error] Could not load WorldPlayerPrefs from file.", log.ToString());
        // The load error does not stop start-up: the machine has left InitializationState and
        // chunks have spawned.
        Assert.IsNotType<Menu.InitializationState>(Manager.Get<StateMachineManager>().currentState);
        Assert.NotEmpty(WorldSupervisor.instance.chunkCreator.spawnedChunks);
    }

    [Fact]
    public void TheWorldStoreKeepsEachWorldsValuesInItsOwnFile()
    {
        Game.Start();
        string first = Path.Combine(Application.persistentDataPath, "first");
        string second = Path.Combine(Application.persistentDataPath, "second");
        WorldSupervisor.directory = first;
        WorldPlayerPrefs.get.Clear();
        WorldPlayerPrefs.get.SetString("check", "first's");
        WorldPlayerPrefs.get.Save();

        WorldSupervisor.directory = second;
        WorldPlayerPrefs.get.Clear();
        // Clear empties the store in memory, so Load reads only the file of the folder set now,
        // and the second folder has no value.
        WorldPlayerPrefs.get.Load();
        Assert.False(WorldPlayerPrefs.get.HasString("check"));

        WorldSupervisor.directory = first;
        WorldPlayerPrefs.get.Clear();
        WorldPlayerPrefs.get.Load();
        Assert.Equal("first's", WorldPlayerPrefs.get.GetString("check", ""));
        // The store is left empty for whatever runs next.
        WorldPlayerPrefs.get.Clear();
    }

    // A building's timer is its world's: while Green Island's hen house is built, Sunny Atoll's row
    // offers its build button.
    [Fact]
    public void ABuildingTimerIsItsWorlds()
    {
        Game.Play();
        Game.ClosePages();
        foreach (string command in new[] { "click Build", "click buildButton", "wait 1", "stick 0 1 0.3", "click apply", "wait 1" })
        {
            Game.Run(command);
        }
        Restart();
        // The second world is unlocked by watching two ads, then entered with a tap and given 3 s
        // to load.
        foreach (string command in new[] { "click Play", "click right", "click unlock", "click watchButton", "wait 0.2", "click watchButton", "wait 0.2", "tap 400 300", "wait 3" })
        {
            Game.Run(command);
        }
        Game.ClosePages();
        Assert.Equal("Sunny Atoll", Manager.Get<WorldManager>().currentWorld.world.worldName);
        Game.Run("click Build");
        Assert.DoesNotContain("constructionButton", Game.Screen());
        Assert.Contains("buildButton", Game.Screen());
    }

    // From gameplay the worlds tab re-creates another played world; each world keeps its own coins
    // and pets.
    [Fact]
    public void SwitchingWorldsFromGameplayKeepsEachWorldsOwnCoinsAndPets()
    {
        Game.Play();
        // Spends 100 of the starting coins and tames one pet five times.
        Manager.Get<SoftCurrencyManager>().OnCurrencyChange(-100);
        Pettable pet = Object.FindObjectsOfType<Pettable>().First();
        for (int i = 0; i < 5; i++)
        {
            pet.Tame();
        }
        Restart();
        foreach (string command in new[] { "click Play", "click right", "click unlock", "click watchButton", "wait 0.2", "click watchButton", "wait 0.2", "tap 400 300", "wait 3" })
        {
            Game.Run(command);
        }
        Assert.Equal("Sunny Atoll", Manager.Get<WorldManager>().currentWorld.world.worldName);
        // A new world starts with 500 coins and no tamed pet.
        Assert.Equal(500, Manager.Get<SoftCurrencyManager>().softCurrency);
        Assert.DoesNotContain(Object.FindObjectsOfType<Pettable>(), p => p.isTamed);

        // As the (hidden) worlds tab does.
        Manager.Get<StateMachineManager>().SetState<ChangeWorldState>(new ChangeWorldState.ChangeWorldStateParameter { showMenu = true });
        Game.Run("click left");
        Game.Run("tap 400 300");
        EngineHost.Run(3f);
        Assert.Equal("Green Island", Manager.Get<WorldManager>().currentWorld.world.worldName);
        // Back on Green Island the 500 − 100 = 400 coins and the one tamed pet are restored, and
        // its chunks are built again.
        Assert.Equal(400, Manager.Get<SoftCurrencyManager>().softCurrency);
        Assert.Single(Object.FindObjectsOfType<Pettable>(), p => p.isTamed);
        Assert.Contains("chunk_0_0_0", Game.Run("find chunk_0_0_0"));
    }
}
