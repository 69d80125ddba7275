// Quests: the tracker's new-quest button, the giver's dialogue, goals counted from the player's items
// and reported actions, the finish dialogue and its reward, the quests kept across a restart, and the
// district gather goals claimed through the gift popup.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class QuestTests
{
    // Into gameplay with the first-run pages turned through, then the tracker's button after its delay.
    static StateMachineManager PlayAndAskForAQuest()
    {
        StateMachineManager machine = Game.Play();
        for (int i = 0; i < 3; i++)
        {
            Game.Run("click rightButton");
        }
        Game.Run("wait 6");
        Assert.Equal("clicked newQuestButton", Game.Run("click New quest"));
        return machine;
    }

    // The first quest taken and finished with the one wood it lacks.
    static StateMachineManager FinishTheWoodQuest()
    {
        StateMachineManager machine = PlayAndAskForAQuest();
        Game.Run("click okButton");
        Manager.Get<ItemManager>().playerItems.AddItem("Wood", 1);
        Game.Run("wait 1");
        Game.Run("click okButton");
        return machine;
    }

    // The same data folder, a new start, back into the same world.
    static StateMachineManager Restart()
    {
        Game.Restart();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(3f);
        return Manager.Get<StateMachineManager>();
    }

    [Fact]
    public void TheGiversQuestCountsTheWoodAndItsFinishPaysAndTheNextQuestFollows()
    {
        StateMachineManager machine = PlayAndAskForAQuest();
        Assert.IsType<QuestState>(machine.currentState);
        Assert.Contains("Bring me 6 wood", Game.Screen());

        Game.Run("click okButton");
        Game.Run("wait 1");
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Contains("progressText \"5/6\"", Game.Screen());

        Manager.Get<ItemManager>().playerItems.AddItem("Wood", 1);
        Game.Run("wait 1");
        Assert.IsType<QuestState>(machine.currentState);
        Assert.Contains("Thank you for the wood!", Game.Screen());
        Assert.Contains("Quest complete!", Game.Screen());

        Game.Run("click okButton");
        Assert.Equal(550, Manager.Get<SoftCurrencyManager>().softCurrency);
        Assert.Equal(0, Manager.Get<ItemManager>().playerItems.ItemCount("Wood"));
        Assert.DoesNotContain("progressText", Game.Screen());

        Game.Run("wait 6");
        Game.Run("click New quest");
        Assert.Contains("buy a piece of land", Game.Screen());
    }

    [Fact]
    public void ARestartKeepsTheAcceptedQuestAndTheQueueAfterIt()
    {
        PlayAndAskForAQuest();
        Game.Run("click okButton");
        Game.Run("wait 1");

        StateMachineManager machine = Restart();
        Assert.Contains("progressText \"5/6\"", Game.Screen());
        Manager.Get<ItemManager>().playerItems.AddItem("Wood", 1);
        Game.Run("wait 1");
        Assert.Contains("Thank you for the wood!", Game.Screen());
        Game.Run("click okButton");
        Game.Run("wait 6");
        Game.Run("click New quest");
        Assert.Contains("buy a piece of land", Game.Screen());
    }

    // The land quest ends on the action the map reports; then the randomizer's item quests come,
    // never the same one twice in a row.
    [Fact]
    public void AfterTheActionQuestRandomQuestsComeWithoutAnImmediateRepeat()
    {
        StateMachineManager machine = FinishTheWoodQuest();
        QuestManager quests = Manager.Get<QuestManager>();
        Assert.Equal(550, Manager.Get<SoftCurrencyManager>().softCurrency);

        quests.CheckForQuests();
        Assert.Contains("buy a piece of land", Game.Screen());
        Game.Run("click okButton");
        Assert.Contains("showQuestButton", Game.Screen());
        quests.OnActionPerformed("built.hut");
        Game.Run("wait 4");
        Assert.IsType<GameplayState>(machine.currentState);
        quests.OnActionPerformed("bought.land");
        Game.Run("wait 4");
        Assert.Contains("What a fine piece of land!", Game.Screen());
        Game.Run("click okButton");
        Assert.Equal(630, Manager.Get<SoftCurrencyManager>().softCurrency);

        string last = null;
        for (int i = 0; i < 4; i++)
        {
            quests.CheckForQuests();
            Assert.True(quests.currentQuest.isRandomized);
            string asked = quests.currentQuest.itemNames[0];
            Assert.Contains("I need " + asked + " x ", Game.Screen());
            Assert.NotEqual(last, asked);
            last = asked;
            Game.Run("click okButton");
            Manager.Get<ItemManager>().playerItems.AddItem(asked, quests.currentQuest.numberOfItemsRequired[0]);
            Game.Run("wait 1");
            Assert.Contains("Thanks for the " + asked, Game.Screen());
            Game.Run("click okButton");
        }
    }

    // Past the scripted quests a restart keeps the random quest taken and offers no scripted one again.
    [Fact]
    public void ARestartAfterTheScriptedQuestsKeepsTheRandomQuest()
    {
        FinishTheWoodQuest();
        QuestManager quests = Manager.Get<QuestManager>();
        quests.CheckForQuests();
        Game.Run("click okButton");
        quests.OnActionPerformed("bought.land");
        Game.Run("wait 4");
        Game.Run("click okButton");
        quests.CheckForQuests();
        Game.Run("click okButton");
        string asked = quests.currentQuest.itemNames[0];

        Restart();
        quests = Manager.Get<QuestManager>();
        Assert.True(quests.currentQuest.isRandomized);
        Assert.Equal(asked, quests.currentQuest.itemNames[0]);
        Assert.Empty(quests.initialQuestQueue);
    }

    // A quest taken and accepted while the new-quest button still waits to show is tracked once.
    [Fact]
    public void AQuestAcceptedWhileTheNewQuestButtonWaitsIsTrackedOnce()
    {
        FinishTheWoodQuest();
        QuestManager quests = Manager.Get<QuestManager>();
        Game.Run("wait 1");

        quests.CheckForQuests();
        Assert.Contains("buy a piece of land", Game.Screen());
        Game.Run("click okButton");
        Game.Run("wait 6");

        Assert.Single(UnityEngine.Object.FindObjectsOfType<ActionGoalTrackingItem>());
    }

    // Removing the finished district goals keeps those still being gathered.
    [Fact]
    public void RemovingTheFinishedGoalsKeepsTheUnfinishedOnes()
    {
        Game.Start();
        PlayerGoals goals = new PlayerGoals();
        goals.Initialize();
        GoalGather finished = new GoalGather(1, new List<SimpleEntry> { new SimpleEntry("Wood", 2), new SimpleEntry("Stone", 2) });
        GoalGather open = new GoalGather(2, new List<SimpleEntry> { new SimpleEntry("Wood", 3), new SimpleEntry("Water", 1) });
        goals.AddGoal(1, finished, false);
        goals.AddGoal(2, open, false);
        finished.ForceCompleteGoal();

        goals.RemoveFinishedGoals();

        Assert.Null(goals.GetGoal(1));
        Assert.Same(open, goals.GetGoal(2));
        Assert.Equal(new[] { open }, goals.playerGoals);
    }

    // Gathering a district's resources (the item manager's CollectItem, as each gather ends) fills
    // its goal and raises the claim notification; the map's claim opens the gift, whose button pays.
    [Fact]
    public void ADistrictGoalFillsFromGatheringAndItsGiftPaysCoins()
    {
        Game.Play();
        for (int i = 0; i < 3; i++)
        {
            Game.Run("click rightButton");
        }
        // The first district beside the start whose resources make a goal (two kinds at least).
        ItemManager items = Manager.Get<ItemManager>();
        Game.Run("click Map");
        Game.Run("wait 1");
        string map = Game.Screen();
        GoalGather goal = null;
        Match place = null;
        foreach (Match neighbour in Regex.Matches(map, @"(\d+) [a-z ]+ at (\d+) (\d+)"))
        {
            goal = items.playerGoals.GetGatherGoal(int.Parse(neighbour.Groups[1].Value), true);
            if (goal != null)
            {
                place = neighbour;
                break;
            }
        }
        Assert.NotNull(goal);
        int district = goal.GetDistrict();
        Game.Run("click CloseButton");
        foreach (CollectableInteractable resource in UnityEngine.Object.FindObjectsOfType<CollectableInteractable>())
        {
            if (resource.GetDistrict() == district && !goal.IsFinished())
            {
                items.CollectItem(resource, resource.collectable, 1);
            }
        }
        Assert.True(goal.IsReadyForClaim());
        Assert.True(Manager.Get<UINotificationManager>().ExplicitNotification(goal.GetNotificationId()));

        int coins = Manager.Get<SoftCurrencyManager>().softCurrency;
        Game.Run("click Map");
        Game.Run("wait 1");
        Game.Run("tap " + place.Groups[2].Value + " " + place.Groups[3].Value);
        Assert.Contains("100%", Game.Screen());
        Game.Run("click Claim");
        Assert.IsType<GiftState>(Manager.Get<StateMachineManager>().currentState);
        Assert.Contains("Claim " + goal.GoldReward(), Game.Screen());
        Game.Run("click claimButton");
        Assert.Equal(coins + goal.GoldReward(), Manager.Get<SoftCurrencyManager>().softCurrency);
        Assert.True(goal.rewardClaimed);
    }
}
