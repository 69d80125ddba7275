using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Common.Settings;
using Skins;
using UnityEngine;
using Random = System.Random;

namespace Equipment
{
    [Serializable]
    public class GoalGather : AbstractGoal
    {
        public bool rewardClaimed;
        public int connectedDistrict;
        public Dictionary<string, int> neededItems;
        public Dictionary<string, int> progress;

        public GoalGather()
        {
        }

        public GoalGather(int connectedDistrict, List<SimpleEntry> entries)
        {
            this.connectedDistrict = connectedDistrict;
            rewardClaimed = false;
            neededItems = new Dictionary<string, int>();
            progress = new Dictionary<string, int>();
            entries.ForEach(entry =>
            {
                neededItems.Add(entry.item, entry.count);
                progress.Add(entry.item, 0);
            });
        }

        public static GoalGather CreateGatherGoal(int district, Dictionary<string, int> itemsInDistric)
        {
            var selectedEntries = new List<SimpleEntry>();
            var maxRequired = 2;
            foreach (var existingEntry in itemsInDistric)
            {
                var threshold = GetGatherThreshold(existingEntry.Value);
                if (threshold > 0)
                {
                    selectedEntries.Add(new SimpleEntry(existingEntry.Key, threshold));
                    if (selectedEntries.Count == maxRequired)
                        break;
                }
            }

            return new GoalGather(district, selectedEntries);
        }

        private static int GetGatherThreshold(int possible)
        {
            var necessary = 2;
            return Mathf.Clamp(possible, 0, necessary);
        }

        public bool IsValid()
        {
            var required = 0;
            foreach (var neededItem in neededItems)
                required += neededItem.Value;
            return required > 0 && !(neededItems.Count < 2);
        }

        public bool IsReadyForClaim()
        {
            var full = 0;
            var current = 0;
            foreach (var neededItem in neededItems)
            {
                full += neededItem.Value;
                current += Mathf.Min(progress.GetValue(neededItem.Key, 0), neededItem.Value);
            }

            return current >= full && !rewardClaimed;
        }

        public override float GetProgress()
        {
            var full = 0;
            var current = 0;
            foreach (var neededItem in neededItems)
            {
                full += neededItem.Value;
                current += Mathf.Min(progress.GetValue(neededItem.Key, 0), neededItem.Value);
            }

            return current / (float) full;
        }

        public override void ClearProgress()
        {
            progress = new Dictionary<string, int>();
            foreach (var item in neededItems)
                progress[item.Key] = 0;
            rewardClaimed = false;
        }

        public override bool IsFinished()
        {
            return neededItems.All(item => progress[item.Key] >= item.Value);
        }

        public int GetDistrict()
        {
            return connectedDistrict;
        }

        public void IncreaseProgress(string what, int howMuch)
        {
            if (neededItems.ContainsKey(what))
                progress.AddToValueOrCreate(what, howMuch);
            if (IsFinished() && !rewardClaimed)
                Manager.Get<UINotificationManager>().ActivateNotification(GetNotificationId());
        }

        public void Claim()
        {
            if (rewardClaimed)
                return;
            rewardClaimed = true;
            Manager.Get<UINotificationManager>().DeactivateNotification(GetNotificationId());
            Manager.Get<SoftCurrencyManager>().OnCurrencyChange(GoldReward());
#if UNITY_ANDROID
            AndroidJavaClass unityActivity = new AndroidJavaClass("com.crazy.craft.Ads");
            unityActivity.CallStatic("showInterstitial", "intervalexit");
#endif
        }

        public int GoldReward()
        {
            ResourcesSettingsModule modelSettings = Manager.Get<ModelManager>().resourcesSettings;
            int a = modelSettings.GetResourcesRewardGatherA();
            int b = modelSettings.GetResourcesRewardGatherB();
            int level = Manager.Get<ExperienceManager>().level;
            return a * level + b;
        }

        public string GetNotificationId()
        {
            return string.Format("map.claim.{0}", connectedDistrict);
        }

        public override void ForceCompleteGoal()
        {
            foreach (var item in neededItems)
                progress[item.Key] = item.Value;
        }
    }
}
