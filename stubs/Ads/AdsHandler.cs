// Stand-in for the ad network: a rewarded video reports watched; interstitials and banners do nothing.
using System;
using UnityEngine;

public static class AdsHandler
{
    public class ShowResult
    {
        public bool adWasShown;
    }

    public static ShowResult TryToShowVideo(string context, bool rewarded = true)
    {
        return new ShowResult { adWasShown = false };
    }

    public static void TryToShowRewardedVideo(Action<bool> onFinished)
    {
        Console.WriteLine("ad: rewarded video watched");
        onFinished(true);
    }

    public static void TryToShowBanner()
    {
    }

    public static void HideBanner()
    {
    }
}
