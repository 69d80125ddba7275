/*
 * Cooldowns of gathered resources, keyed by the resource's id. They run on unscaled time while the
 * game runs and keep counting while it is closed: the time left is saved with a timestamp in
 * PlayerPrefs, under a separate key for each world.
 */
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

namespace Equipment
{
    public class CollectableKeeper
    {
        [System.Serializable]
        public class SavedCooldowns
        {
            /// <summary>
            /// These are the seconds left on each cooldown at the moment savedTime was taken.
            /// </summary>
            public SerializableDictionary<string, float> timeLeft = new SerializableDictionary<string, float>();
            /// <summary>
            /// These are wall-clock Unix seconds. Time.realtimeSinceStartup starts again at each
            /// launch, so it cannot measure time while the game is closed.
            /// </summary>
            public double savedTime;
        }

        // Ready time of each resource, on Time.realtimeSinceStartup.
        private Dictionary<string, float> readyAt = new Dictionary<string, float>();

        public static string GetPrefsKey()
        {
            if (Manager.Contains<WorldManager>())
            {
                // The world name comes before the key so that each world keeps its own cooldowns.
                return Manager.Get<WorldManager>().currentWorld.world.worldName + ".equipment.collectables";
            }
            return "equipment.collectables";
        }

        /// <summary>
        /// An unknown id, or a cooldown that has run out, gives 0. For example, a resource ready at
        /// 100 checked at 70 gives 30.
        /// </summary>
        public double GetTimeLeft(string id)
        {
            float ready;
            if (!readyAt.TryGetValue(id, out ready))
            {
                return 0d;
            }
            return Mathf.Max(0f, ready - Time.realtimeSinceStartup);
        }

        /// <summary>
        /// A cooldown already running for this id is replaced, not extended. Saving at once keeps
        /// it if the game closes.
        /// </summary>
        public void StartCooldown(string id, float duration)
        {
            readyAt[id] = Time.realtimeSinceStartup + duration;
            Save();
        }

        /// <summary>
        /// Ready times are turned into time left, since startup-relative values mean nothing after
        /// a restart, and cooldowns that have already run out are dropped.
        /// </summary>
        public void Save()
        {
            SavedCooldowns saved = new SavedCooldowns();
            saved.savedTime = Misc.GetTimeStampDouble();
            foreach (KeyValuePair<string, float> pair in readyAt)
            {
                float left = pair.Value - Time.realtimeSinceStartup;
                if (left > 0f)
                {
                    saved.timeLeft[pair.Key] = left;
                }
            }
            PlayerPrefs.SetString(GetPrefsKey(), JsonUtility.ToJson(saved));
            PlayerPrefs.Save();
        }

        public static CollectableKeeper Load()
        {
            CollectableKeeper keeper = new CollectableKeeper();
            string json = PlayerPrefs.GetString(GetPrefsKey(), string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return keeper;
            }
            // JsonUtility runs SerializableDictionary's OnAfterDeserialize, which rebuilds
            // timeLeft's dictionary from the saved lists.
            SavedCooldowns saved = JsonUtility.FromJson<SavedCooldowns>(json);
            // Negative elapsed time, from a clock set back, is clamped to 0, so the clock going
            // back can never lengthen a cooldown.
            float passed = Mathf.Max(0f, (float)(Misc.GetTimeStampDouble() - saved.savedTime));
            foreach (KeyValuePair<string, float> pair in saved.timeLeft.GetDict())
            {
                // With 120 seconds saved and 50 passed, the resource is ready 70 seconds from now.
                // With 130 passed, the entry is dropped.
                if (pair.Value - passed > 0f)
                {
                    keeper.readyAt[pair.Key] = Time.realtimeSinceStartup + pair.Value - passed;
                }
            }
            return keeper;
        }
    }
}
