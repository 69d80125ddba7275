// Stand-in for the analytics service: keeps the events the game sends and prints each one.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Common.Managers
{
    public enum GameMode
    {
        Interface,
        Gameplay
    }

    public class FPSStatReporter
    {
        public GameMode gameMode;

        public void SetGameMode(GameMode mode)
        {
            gameMode = mode;
        }
    }

    public class StatsManager : Manager
    {
        public class Stat
        {
            public string serversideId;
        }

        public readonly List<Stat> stats = new List<Stat>();
        private readonly FPSStatReporter reporter = new FPSStatReporter();

        public void EnqueueStat(Stat stat)
        {
            stats.Add(stat);
            Console.WriteLine("stat: " + stat.serversideId + " " + JsonConvert.SerializeObject(stat));
        }

        public void StructurePlaced()
        {
            EnqueueStat(new Stat { serversideId = "structurePlaced" });
        }

        public void PassivePlaceablePlaced()
        {
            EnqueueStat(new Stat { serversideId = "passivePlaceablePlaced" });
        }

        public bool TryToGetReporter(out FPSStatReporter fpsStatReporter)
        {
            fpsStatReporter = reporter;
            return true;
        }

        public void ResourceGathered()
        {
            EnqueueStat(new Stat { serversideId = "resourceGathered" });
        }

        public void PlaceableUpgraded()
        {
            EnqueueStat(new Stat { serversideId = "placeableUpgraded" });
        }
    }
}
