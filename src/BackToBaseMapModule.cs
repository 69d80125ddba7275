/*
 * Sends the player back to the base teleport point from the map. If TeleportMapModule reports any
 * teleports, it spends a teleport scroll. Otherwise it offers a rewarded video that grants scrolls
 * and then teleports. A four-second real-time lock stops repeated ad requests, and the teleport
 * moves the player before pushing a teleport state that pops back to gameplay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.Managers;
using Common.Waterfall;
using Equipment;
using Menu;
using UnityEngine;
using UnityEngine.UI;

public class BackToBaseMapModule : MapModule
{
    public Button button;

    private bool canClick = true;

    public override void Init()
    {
        base.Init();
        button.onClick.AddListener(() => BackToBase()); 
    }
  
    public override void OnPolygonSelected(int polygonId, bool isOwned)
    {
        
    }

    private void BackToBase()
    {
        // The destination is read before branching so the ad callback can capture it.
        TeleportInfo teleportInfo = WorldSupervisor.instance.GetTeleportationToBase();
        if (TeleportMapModule.teleportNum > 0)
        {
            TeleportPlayer(teleportInfo);
            new LowPolyStatSender.TeleportStat(true);
            Manager.Get<ItemManager>().playerItems.DecreaseItem("scroll.teleportation", 1);
        }
        else
        {
            WatchVideoForTeleport(() =>
            {
                TeleportPlayer(teleportInfo);
                new LowPolyStatSender.TeleportStat(true);
            });
        }
    }

    private void OnTeleportWatchedAdd()
    {
        Manager.Get<ItemManager>().playerItems.AddItem("scroll.teleportation", TeleportMapModule.buyCount, 1);

        new LowPolyStatSender.AdRequestStat(LowpolyAdReason.GET_TELEPORTS, 0);
    }

    private void WatchVideoForTeleport(Action onSuccess)
    {
        if (!canClick)
        {
            return;
        }

        // Clicks during the next four real-time seconds return above; WaitForSecondsRealtime keeps
        // the lock counting even when the time scale is zero.
        canClick = false;
        StartCoroutine(WaitToShowAd());
        
        // In the editor the scrolls are added at once and onSuccess is not run, so no teleport
        // follows.
        if (Application.isEditor)
        {
            OnTeleportWatchedAdd();
        }
        else
        {
            AdsHandler.TryToShowRewardedVideo((bool watched) =>
            {
                if (watched)
                {
                    OnTeleportWatchedAdd();
                    onSuccess?.Invoke();
                }
            });
        }
    }
    
    private IEnumerator WaitToShowAd()
    {
        yield return new WaitForSecondsRealtime(4);
        canClick = true;
    }

    private void TeleportPlayer(TeleportInfo teleport)
    {
        // The player is placed first; the pushed state's callback later pops the state stack down
        // to GameplayState.
        teleport.ApplyOnGameObject(WorldSupervisor.instance.GetPlayerObject());
        TeleporationState.TeleportationStartParameter startParameter = new TeleporationState.TeleportationStartParameter(
            () => { Manager.Get<StateMachineManager>().PopStatesUntil<GameplayState>(); }, 2.5f);
        Manager.Get<StateMachineManager>().PushState<TeleporationState>(startParameter);
    }
}
