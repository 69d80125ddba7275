// Hands the game's life events on to the registered listeners. GameplayStarted, GameplayFinishedLoading
// and Restart come from the states; while gameplay runs a frequent save is raised every
// frequentSaveInterval seconds of real time, and pausing or quitting the application raises a
// frequent and an infrequent save. After each save the world's own store is written to its file.
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

namespace Gameplay
{
    public class GameCallbacksManager : Manager
    {
        public float frequentSaveInterval = 30f;

        private readonly List<IGameCallbacksListener> listeners = new List<IGameCallbacksListener>();
        private bool gameplayStarted;
        private float timeToFrequentSave;

        public void RegisterListener(IGameCallbacksListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void GameplayStarted()
        {
            gameplayStarted = true;
            timeToFrequentSave = frequentSaveInterval;
            ForEachListener(listener => listener.OnGameplayStarted());
        }

        public void GameplayFinishedLoading()
        {
            ForEachListener(listener => listener.OnGameplayFinishedWaiting());
        }

        public void Restart()
        {
            timeToFrequentSave = frequentSaveInterval;
            ForEachListener(listener => listener.OnGameplayRestarted());
        }

        public void SaveFrequent()
        {
            timeToFrequentSave = frequentSaveInterval;
            ForEachListener(listener => listener.OnGameSavedFrequent());
            WorldPlayerPrefs.get.Save();
        }

        public void SaveInfrequent()
        {
            ForEachListener(listener => listener.OnGameSavedInfrequent());
            WorldPlayerPrefs.get.Save();
        }

        private void Update()
        {
            if (!gameplayStarted)
            {
                return;
            }
            timeToFrequentSave -= Time.unscaledDeltaTime;
            if (timeToFrequentSave <= 0f)
            {
                SaveFrequent();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused && gameplayStarted)
            {
                SaveFrequent();
                SaveInfrequent();
            }
        }

        private void OnApplicationQuit()
        {
            if (gameplayStarted)
            {
                SaveFrequent();
                SaveInfrequent();
            }
        }

        // A listener that is gone (a destroyed manager) is dropped; the list is copied so a
        // listener may register another while the event runs.
        private void ForEachListener(System.Action<IGameCallbacksListener> call)
        {
            listeners.RemoveAll(listener => listener == null || (listener is Object && (Object) listener == null));
            foreach (IGameCallbacksListener listener in listeners.ToArray())
            {
                call(listener);
            }
        }
    }
}
