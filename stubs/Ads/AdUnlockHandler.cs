// Stand-in for the remove-ads purchase: the store answers that nothing was bought, so the game is
// never ads-free. The one class answers both as AdUnlockHandler and Common.Ads.Unlock.AdUnlockHandler.
using System;
using UnityEngine;

namespace Common.Ads.Unlock
{
    public class AdUnlockHandler : MonoBehaviourSingleton<global::AdUnlockHandler>
    {
        public bool IsAdsFree
        {
            get
            {
                return false;
            }
        }

        public void TryToUnlockAds()
        {
            Console.WriteLine("billing: remove ads not purchased");
        }

        public void UpdateAdsUnlock()
        {
        }
    }
}

public class AdUnlockHandler : Common.Ads.Unlock.AdUnlockHandler
{
}
