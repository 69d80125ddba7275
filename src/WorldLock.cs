using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.UI;

// The lock's button: the current world's videos in a WatchAdsState (a neighbour's lock does nothing);
// once they are watched the lock goes.
public class WorldLock : MonoBehaviour
{
    void Awake()
    {
        GetComponentInChildren<Button>().onClick.AddListener(WatchAds);
    }

    void WatchAds()
    {
        WorldManager.World world = Manager.Get<WorldManager>().currentWorld;
        if (world.isUnlocked)
        {
            return;
        }
        Manager.Get<StateMachineManager>().PushState<WatchAdsState>(new WatchAdsState.WatchAdsStateStartParameter
        {
            adsToWatch = world.adsLeftToWatch,
            onAdWatched = world.ReduceAdsWatched,
            onReturn = FindObjectOfType<LevelThingsContainer>().TryToActivate
        });
    }
}
