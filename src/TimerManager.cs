/*
 * Keeps named countdown timers in one dictionary, ticks them down every frame on unscaled time and
 * runs subscribers when one reaches zero. Timers flagged for saving are written to PlayerPrefs as
 * JSON with a timestamp. On load, background timers subtract the time that passed since that
 * stamp, so they keep counting while the game is closed. Init must load before anything else adds
 * keys. Callbacks are never saved, so callers subscribe again each session. Frequent game-save
 * callbacks re-save so the stored values stay current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Common.Utils;
using Gameplay;
using UnityEngine;

public class TimerManager : Manager, IGameCallbacksListener {
    /// <summary>
    /// Holds every timer by key, including zero-length ones created only to carry subscribers or
    /// answer a query; it is null until Init runs, which Update checks for.
    /// </summary>
    private Dictionary<string, Timer> nameToTimer;

    /// <summary>
    /// Set once LoadTimers has merged the saved timers; the public readers load lazily while it is
    /// still false.
    /// </summary>
    private bool timersLoaded = false;

    public override void Init() {
        Get<GameCallbacksManager>().RegisterListener(this);
        PrepareDictionaries();
        // Loading right after the empty dictionary is made matters, because Dictionary.Add in
        // LoadTimers throws if a saved key is already present.
        LoadTimers();
    }

    private void PrepareDictionaries() {
        nameToTimer = new Dictionary<string, Timer>();
    }

    public bool TimerExists(string key) {
        if (!timersLoaded) {
            LoadTimers();
        }
        return nameToTimer.ContainsKey(key);
    }
    
    /// <summary>
    /// Resetting an existing key keeps its subscribers and its stopped flag, replacing only the
    /// duration and flags. Every call rewrites the whole save, and timers with save false are
    /// simply left out of it.
    /// </summary>
    public void SetTimer(string key, float duration, bool background = false, bool save = false) {
        if (!nameToTimer.ContainsKey(key)) {
            nameToTimer.Add(key, new Timer {
                                                key = key, timeLeft = duration,
                                                save = save, backgroundTime = background
                                            });
        } else {
            nameToTimer[key].timeLeft = duration;
            nameToTimer[key].save = save;
            nameToTimer[key].backgroundTime = background;
        }
        SaveTimers();
    }

    public void FreezeTimer(string key){
        if (nameToTimer.ContainsKey(key)){
            nameToTimer[key].stopped = true;
        }
    }

    public void UnfreezeTimer(string key){
        if (nameToTimer.ContainsKey(key)){
            nameToTimer[key].stopped = false;
        }
    }

    /// <summary>
    /// Persistent callbacks run on every frame the timer sits at zero, not once. An unknown key
    /// gets a zero-length unsaved timer, so the callback fires on the next Update unless SetTimer
    /// gives it a duration first.
    /// </summary>
    public void SubscribeToTimerFinished(string key, Action onFinished) {
        if (!timersLoaded) {
            LoadTimers();
        }
        if (nameToTimer.ContainsKey(key)) {
            nameToTimer[key].onTimerFinishedActions.Add(onFinished);
        } else {
            nameToTimer.Add(key, new Timer {
                                               key = key, timeLeft = 0f,
                                           });
            nameToTimer[key].onTimerFinishedActions.Add(onFinished);
        }
    }

    /// <summary>
    /// One-shot callbacks are removed after running, so each subscription fires exactly once when
    /// the timer is at zero.
    /// </summary>
    public void SubscribeToTimerFinishedOneShot(string key, Action onFinished) {
        if (!timersLoaded) {
            LoadTimers();
        }
        if (nameToTimer.ContainsKey(key)) {
            nameToTimer[key].onTimerFinishedActionsOneShot.Add(onFinished);
        } else {
            nameToTimer.Add(key, new Timer {
                                               key = key, timeLeft = 0f,
                                           });
            nameToTimer[key].onTimerFinishedActionsOneShot.Add(onFinished);
        }
    }

    private void Update() {
        if (nameToTimer == null) {
            return;
        }
        // Iterating a copy of the keys lets callbacks add timers without breaking enumeration;
        // timers they add are first ticked on the next frame.
        var keys = nameToTimer.Keys.ToList();

        foreach (var key in keys) {
            if (!nameToTimer[key].stopped) {
                // Unscaled delta keeps timers running whatever Time.timeScale is; the clamp stops
                // at exactly zero, so the equality check below can match.
                nameToTimer[key].timeLeft =
                    Mathf.Clamp(nameToTimer[key].timeLeft - Time.unscaledDeltaTime, 0, float.MaxValue);
            }

            if (nameToTimer[key].timeLeft == 0f) {
                foreach (var action in nameToTimer[key].onTimerFinishedActions) {
                    action();
                }

                // Copying first lets each one-shot be removed from the live list during the loop;
                // one-shots subscribed by these callbacks are not in the copy and wait for a later
                // frame.
                var toRemove = new List<Action>();
                foreach (var onTimerFinishedActionOneShot in nameToTimer[key].onTimerFinishedActionsOneShot) {
                    toRemove.Add(onTimerFinishedActionOneShot);
                }

                foreach (var action in toRemove) {
                    action();
                    nameToTimer[key].onTimerFinishedActionsOneShot.Remove(action);
                }
            }
        }
    }

    public float GetTimeLeft(string key) {
        if (!timersLoaded) {
            LoadTimers();
        }
        if (nameToTimer.ContainsKey(key)) {
            return nameToTimer[key].timeLeft;
        }

        // Querying an unknown key registers a zero-length timer as a side effect, so TimerExists
        // reports it afterwards.
        nameToTimer.Add(key, new Timer {
                                           key = key, timeLeft = 0f,
                                       });
        return 0f;
    }
    
    public void SaveTimers() {
        var savedTimers = new List<Timer>();
        var timeStampNow = Misc.GetTimeStampDouble();
        foreach (var timer in nameToTimer) {
            if (timer.Value.save) {
                // Each saved copy carries the current stamp for LoadTimers to measure elapsed time
                // against; callback lists are NonSerialized and never persist.
                savedTimers.Add(new Timer {
                                              key = timer.Key, timeLeft = timer.Value.timeLeft,
                                              backgroundTime = timer.Value.backgroundTime,
                                              save = timer.Value.save,
                                              savedTime = timeStampNow,
                                              stopped = timer.Value.stopped
                                          });
            }
        }

        var timers = new SavedTimers {savedTimers = savedTimers};
        PlayerPrefs.SetString("TIMERS_SAVED", JsonUtility.ToJson(timers));
        PlayerPrefs.Save();
    }

    private void LoadTimers() {
        var savedTimers = PlayerPrefs.GetString("TIMERS_SAVED", string.Empty);

        if (savedTimers.IsNOTNullOrEmpty()) {
            var timers = JsonUtility.FromJson<SavedTimers>(savedTimers);

            foreach (var timer in timers.savedTimers) {
                // Only background timers are aged; others resume with the time they had when
                // saved. Example: timeLeft 100 with a stamp difference of 30 gives 70, and a
                // difference of 150 gives 0 after the clamp. Stopped timers keep their time.
                if (timer.backgroundTime) {
                    if (!timer.stopped) {
                        timer.timeLeft -= Mathf.Clamp((float) (Misc.GetTimeStampDouble() - timer.savedTime),
                                                     0, float.MaxValue);
                    }
                    timer.timeLeft = Mathf.Clamp(timer.timeLeft, 0, float.MaxValue);
                }
                nameToTimer.Add(timer.key, timer);
            }
        }
        timersLoaded = true;
    }

    [Serializable]
    class Timer {
        public string key;
        public float timeLeft;
        public bool save;
        public bool backgroundTime;
        public bool stopped;
        public double savedTime;
        [NonSerialized] public List<Action> onTimerFinishedActions = new List<Action>();
        [NonSerialized] public List<Action> onTimerFinishedActionsOneShot = new List<Action>();
    }

    [Serializable]
    class SavedTimers {
        public List<Timer> savedTimers = new List<Timer>();
    }

    /// <summary>
    /// Re-saving here keeps each stored timeLeft paired with a fresh stamp, so a timer loaded after
    /// the game is killed resumes from the latest frequent save.
    /// </summary>
    public void OnGameSavedFrequent() {
        SaveTimers();
    }

    public void OnGameSavedInfrequent() {
        
    }

    public void OnGameplayStarted() {
        
    }

    public void OnGameplayRestarted() {
        
    }

    public void OnGameplayFinishedWaiting() {
        
    }
}
