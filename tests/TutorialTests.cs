// Tutorials: the first-run pages in a world without the farm tutorial, shown once per install; the
// farm tutorial of the tutorial world, whose steps go on with the clicks they ask for; the structure
// tutorials of the tutorial world's farm, shown once and in order.
using System;
using System.Linq;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests
{
    // The ad-locked second world is the tutorial world: two videos open it.
    static void PlayTheTutorialWorld()
    {
        WorldPlayerPrefs.get.Clear();
        Game.Start();
        Game.Run("click Play");
        Game.Run("click right");
        Game.Run("wait 1");
        Game.Run("click unlock");
        Game.Run("click watchButton");
        Game.Run("wait 1");
        Game.Run("click watchButton");
        Game.Run("wait 1");
        Game.Run("tap 400 300");
        Game.Run("wait 6");
    }

    [Fact]
    public void TheFirstPlayShowsThePagesOnceAndALaterStartDoesNot()
    {
        StateMachineManager machine = Game.Play();
        Assert.IsType<MultiPageTutorialState>(machine.currentState);
        Assert.Contains("Walk with the stick", Game.Screen());
        Assert.DoesNotContain("leftButton", Game.Screen());
        Game.Run("click rightButton");
        Assert.Contains("gather them for your farm", Game.Screen());
        Game.Run("click leftButton");
        Assert.Contains("Walk with the stick", Game.Screen());
        Game.Run("click rightButton");
        Game.Run("click rightButton");
        Game.Run("click rightButton");
        Assert.IsType<GameplayState>(machine.currentState);

        Game.Restart();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(3f);
        Assert.IsType<GameplayState>(Manager.Get<StateMachineManager>().currentState);
    }

    [Fact]
    public void TheFarmTutorialLocksMovementSowsWatersAndEndsWithTheClicksItAsksFor()
    {
        PlayTheTutorialWorld();
        Assert.Equal(1, PlayerPrefs.GetInt("hasShownTutorial", 0));
        Assert.Contains("Welcome young farmer", Game.Screen());
        Assert.Contains("moving None", Game.Screen());

        Game.Run("click TutorialMask");
        Game.Run("wait 1");
        Assert.Contains("Press this button to show available seeds!", Game.Screen());
        Assert.DoesNotContain("button button \"Wheat\"", Game.Screen());

        // The hole over the sow button passes the click on: the seeds show.
        Assert.StartsWith("clicked", Game.Run("click TutorialHole"));
        Game.Run("wait 1");
        Assert.Contains("Now you can choose what you want to sow!", Game.Screen());
        Assert.Contains("button button \"Wheat\"", Game.Screen());

        // The first seed is sown and paid, the field watered; the last word ends it and frees the player.
        Game.Run("click TutorialHole");
        Game.Run("wait 1");
        Assert.Contains("needs to be properly irrigated", Game.Screen());
        Assert.Equal(490, Manager.Get<SoftCurrencyManager>().softCurrency);
        Game.Run("click TutorialHole");
        Game.Run("wait 5");
        Assert.Contains("take care of our chickens", Game.Screen());
        Assert.Contains("Water 2", Game.Screen());
        Game.Run("click TutorialMask");
        Game.Run("wait 1");
        Assert.Contains("moving Walking", Game.Screen());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<GenericTutorial>());
    }

    // The farm's hen house carries the first structure tutorial, its field the second: the field in
    // view after the farm tutorial waits until the hen house's has shown, which walking up to the hen
    // house shows, once.
    [Fact]
    public void StructureTutorialsShowInOrderAndOnceWhenTheStructureComesIntoView()
    {
        PlayTheTutorialWorld();
        foreach (string click in new[] { "TutorialMask", "TutorialHole", "TutorialHole", "TutorialHole", "TutorialMask" })
        {
            Game.Run("click " + click);
            Game.Run("wait 5");
        }
        TutorialManager tutorials = Manager.Get<TutorialManager>();
        Assert.Contains("button interactButton", Game.Screen());
        Assert.False(tutorials.WasTutorialShown(1));
        Assert.Contains("TutorialHighlight(Clone)", Game.Run("find TutorialHighlight"));

        foreach (string push in new[] { "1 0 0.2", "0 1 0.3", "-1 0 0.15", "0 1 0.2", "0 1 0.2" })
        {
            Game.Run("stick " + push);
            Game.Run("wait 1");
        }
        Assert.Contains("Let's check on our chickens!", Game.Screen());
        Assert.True(tutorials.WasTutorialShown(0));
        UnityEngine.Object.FindObjectsOfType<TutorialObject>().Single(o => o.tutorialIndex == 1).ShowTutorial();
        Game.Run("wait 0.1");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<FarmHenHouseTutorialGenerator>());
        Assert.True(tutorials.IsThisNextTutorial(1));
    }
}
