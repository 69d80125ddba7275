/*
 * Checks the title screen and the world carousel by driving the game through text commands. It
 * clicks, taps and drags with Game.Run, advances frames with EngineHost, and reads the text dump
 * from Game.Screen, the state machine's currentState and the saved PlayerPrefs. Each test begins
 * from Game.Start, or from Game.Restart when saved data must carry over. The helpers at the end
 * read the "_Brightness" material float of the carousel's world models to tell the lit, selected
 * world from the dimmed ones.
 */
using System;
using System.IO;
using System.Linq;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests
{
    [Fact]
    public void TitleScreenShowsTheInjectedLayoutWithLogoAndButtons()
    {
        // Game.Start hands back the state machine; its currentState is what most assertions check
        // after each command.
        StateMachineManager machine = Game.Start();

        // The dump has one line per element, such as "image logoImage" or a button with its quoted
        // label.
        string screen = Game.Screen();
        Assert.IsType<TitleState>(machine.currentState);
        Assert.Contains("image titleImage", screen);
        Assert.Contains("image logoImage", screen);
        foreach (string label in new[] { "PLAY", "RATE US", "SEE OTHER GAMES", "REMOVE ADS", "PRIVACY POLICY" })
        {
            // Quoting the label makes the match hit the button's text, not the same words
            // appearing elsewhere in the dump.
            Assert.Contains("\"" + label + "\"", screen);
        }
    }

    [Fact]
    public void CarouselArrowsChangeTheWorldAndStopAtTheEnds()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");

        Assert.IsType<ChangeWorldState>(machine.currentState);
        string first = Game.Screen();
        // The carousel opens on world 0, so the left arrow starts disabled.
        Assert.Contains("button left \"<\" (disabled)", first);
        Assert.Equal(1f, Brightness("world0"));
        Game.Run("click right");
        string second = Game.Screen();
        Assert.Contains("button right \">\" (disabled)", second);
        // One click right dims world0 to 0.05 and lights world1 at 1; index 1 is the last world,
        // so the right arrow disables there.
        Assert.Equal(0.05f, Brightness("world0"));
        Assert.Equal(1f, Brightness("world1"));
        // WorldName returns the whole "text worldName" line, so this compares the shown names of
        // the two worlds.
        Assert.NotEqual(WorldName(first), WorldName(second));
        Assert.Equal(1, Manager.Get<WorldManager>().CurrentWorldIndex);
        Game.Run("click left");
        Assert.Equal(WorldName(first), WorldName(Game.Screen()));
    }

    [Fact]
    public void SwipeLeftPagesToTheNextWorldAndASwipeAtTheEndSnapsBack()
    {
        Game.Start();
        Game.Run("click Play");

        // A drag from x 900 to x 300 swipes 600 pixels leftwards and pages forward. The second one
        // starts at the last world, so the index stays at 1 once the second of frames has let the
        // carousel snap back.
        Game.Run("drag 900 300 300 300");
        EngineHost.Run(1f);
        Assert.Equal(1, Manager.Get<WorldManager>().CurrentWorldIndex);
        Game.Run("drag 900 300 300 300");
        EngineHost.Run(1f);
        Assert.Equal(1, Manager.Get<WorldManager>().CurrentWorldIndex);
        Assert.Contains("button right \">\" (disabled)", Game.Screen());
    }

    // A swipe quicker than a tap's time pages to the world and does not play it; a later tap does.
    [Fact]
    public void AQuickSwipePagesToAWorldWithoutPlayingItAndALaterTapPlaysIt()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");
        Game.Run("click right");
        EngineHost.Run(1f);

        // Five frames at x 300, 450, 600, 750 and 900 (steps of 150) with phases Began, Moved,
        // Moved, Moved, Ended make a rightward swipe back to world 0. The mouse is held down on
        // every frame except the Ended one, so mouse and touch input agree.
        for (int i = 0; i <= 4; i++)
        {
            Vector2 at = Vector2.Lerp(new Vector2(300, 300), new Vector2(900, 300), i / 4f);
            TouchPhase phase = i == 0 ? TouchPhase.Began : (i == 4 ? TouchPhase.Ended : TouchPhase.Moved);
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = phase });
            EngineHost.SetMouse(at, phase != TouchPhase.Ended);
            EngineHost.Frame();
        }
        // With no arguments the touch list is emptied, so no finger stays down during the
        // following second.
        EngineHost.SetTouches();
        EngineHost.Run(1f);

        Assert.IsType<ChangeWorldState>(machine.currentState);
        // Still in ChangeWorldState at index 0: the swipe paged the carousel but did not start the
        // world.
        Assert.Equal(0, Manager.Get<WorldManager>().CurrentWorldIndex);
        Game.Run("tap 400 300");
        Assert.IsNotType<ChangeWorldState>(machine.currentState);
    }

    [Fact]
    public void CarouselStartedPastItsFirstWorldsShowsOnlyTheWorldsBesideTheSelectedOne()
    {
        StateMachineManager machine = Game.Start();
        WorldManager worlds = Manager.Get<WorldManager>();
        // Concatenating the array with itself doubles the worlds, so index 2 has a neighbour on
        // each side.
        worlds.worlds = worlds.worlds.Concat(worlds.worlds).ToArray();
        // The carousel index is set before Play opens the carousel, so it opens on that world.
        UnityEngine.Object.FindObjectOfType<LevelThingsContainer>().currentIndex = 2;
        Game.Run("click Play");

        // Brightnesses come back sorted, so the lit world is last. Three models exist at index 2
        // (itself and both neighbours), but only two at index 0, which has no left neighbour.
        Assert.Equal(new[] { 0.05f, 0.05f, 1f }, Brightnesses());
        Game.Run("click left");

        Assert.Equal(1, worlds.CurrentWorldIndex);
        Assert.Equal(new[] { 0.05f, 0.05f, 1f }, Brightnesses());
        // Exactly one dump line is an unlock button among the models shown.
        Assert.Single(Game.Screen().Split('\n'), line => line.Contains("button unlock"));
        Game.Run("click left");
        Assert.Equal(0, worlds.CurrentWorldIndex);
        Assert.Equal(new[] { 0.05f, 1f }, Brightnesses());
    }

    [Fact]
    public void TheCarouselsWorldsTakeTheirLocksAwayWhenDestroyed()
    {
        Game.Start();
        Game.Run("click Play");
        LevelThingsContainer carousel = UnityEngine.Object.FindObjectOfType<LevelThingsContainer>();
        // The ad-locked second world already appears as a neighbour of world 0, so its unlock
        // button is in the dump.
        Assert.Contains("button unlock", Game.Screen());

        // Both Dispose and DestroyRepresentations are followed by 0.1 s of frames so the
        // destruction takes effect before the dump is read. Clicking right in between rebuilds the
        // models and brings the lock back.
        carousel.Dispose();
        EngineHost.Run(0.1f);
        Assert.DoesNotContain("button unlock", Game.Screen());

        Game.Run("click right");
        Assert.Contains("button unlock", Game.Screen());
        carousel.DestroyRepresentations();
        EngineHost.Run(0.1f);
        Assert.DoesNotContain("button unlock", Game.Screen());
    }

    [Fact]
    public void FirstPlayShowsTheIntroWhoseEndLoadsGameplay()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");
        // A tap on the carousel plays the selected world; half a second lets the Intro scene load.
        Game.Run("tap 400 300");
        EngineHost.Run(0.5f);

        Assert.IsType<IntroState>(machine.currentState);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        // Playing saves 1 under the world's name plus ".played". That flag is what lets a later
        // play skip the intro.
        Assert.Equal(1, PlayerPrefs.GetInt(Manager.Get<WorldManager>().currentWorld.world.worldName + ".played"));
        // Three more seconds let the intro finish by itself and hand over to Gameplay.
        EngineHost.Run(3f);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("Intro").IsValid());
        // Open pages are closed first, so the state checked is gameplay rather than a page over
        // it.
        Game.ClosePages();
        Assert.IsType<GameplayState>(machine.currentState);
    }

    [Fact]
    public void IntroSkipLoadsGameplayAndALaterPlayGoesStraightToIt()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(0.2f);
        Game.Run("click introSkip");
        EngineHost.Run(0.2f);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Game.ClosePages();
        Assert.IsType<GameplayState>(machine.currentState);

        // A new start keeps the saved flag: no intro, the Title scene stays under Gameplay.
        Game.Restart();
        Game.Run("click Play");
        Game.Run("tap 400 300");
        EngineHost.Run(0.2f);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Game.ClosePages();
        Assert.IsType<GameplayState>(Manager.Get<StateMachineManager>().currentState);
        Assert.True(SceneManager.GetSceneByName("Title").IsValid());
        Assert.False(SceneManager.GetSceneByName("Intro").IsValid());
    }

    [Fact]
    public void AdLockedWorldIgnoresTapsUntilItsVideosAreWatched()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");
        Game.Run("click right");
        WorldManager.World world = Manager.Get<WorldManager>().currentWorld;
        Assert.True(world.watchAdToUnlock);

        // A tap on a locked world leaves the carousel state unchanged.
        Game.Run("tap 400 300");
        Assert.IsType<ChangeWorldState>(machine.currentState);
        Game.Run("click unlock");
        Assert.IsType<WatchAdsState>(machine.currentState);
        // The watch screen shows the number of videos the world needs.
        Assert.Contains("WATCH " + world.numberOfAds + " VIDEOS", Game.Screen());
        // Each watchButton click counts one video; 0.2 s of frames lets the state machine move on
        // before the next check.
        for (int i = 0; i < world.numberOfAds; i++)
        {
            Assert.IsType<WatchAdsState>(machine.currentState);
            Game.Run("click watchButton");
            EngineHost.Run(0.2f);
        }

        Assert.IsType<ChangeWorldState>(machine.currentState);
        Assert.True(world.isUnlocked);
        Assert.DoesNotContain("unlock", Game.Screen());
        Game.Run("tap 400 300");
        Assert.Equal(1, PlayerPrefs.GetInt(world.world.worldName + ".played"));
        Assert.IsNotType<ChangeWorldState>(machine.currentState);
    }

    [Fact]
    public void ReturningFromTheVideosKeepsTheWorldLocked()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");
        Game.Run("click right");
        Game.Run("click unlock");
        Game.Run("click watchButton");
        EngineHost.Run(0.2f);
        Game.Run("click returnButton");

        Assert.IsType<ChangeWorldState>(machine.currentState);
        // One video watched out of the world's count leaves one still to watch, so the lock stays.
        Assert.Equal(1, Manager.Get<WorldManager>().currentWorld.adsLeftToWatch);
        Assert.Contains("unlock", Game.Screen());
        Game.Run("tap 400 300");
        Assert.IsType<ChangeWorldState>(machine.currentState);
    }

    [Fact]
    public void TitleButtonsRateUsOtherGamesAndRemoveAdsWhichStaysUnpaid()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click RATE US");
        Assert.IsType<RateUsState>(machine.currentState);
        Game.Run("click returnButton");
        Assert.IsType<TitleState>(machine.currentState);

        // Console output is captured to catch the "OpenURL: " line the host prints. It is restored
        // in finally so later output still reaches the real console if a click throws.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Game.Run("click SEE OTHER GAMES");
            Game.Run("click REMOVE ADS");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("OpenURL: " + Manager.Get<ModelManager>().sog.GetSOGURL(), printed.ToString());
        // Clicking REMOVE ADS alone does not make the game ad-free: the button stays and only the
        // click stat is sent, not AdsRemovedStat.
        Assert.False(AdUnlockHandler.get.IsAdsFree);
        Assert.Contains("REMOVE ADS", Game.Screen());
        // Sent stats are compared by their type names.
        string[] sent = Manager.Get<StatsManager>().stats.Select(stat => stat.GetType().Name).ToArray();
        Assert.Contains("ClickedSeeOtherGamesStat", sent);
        Assert.Contains("ClickedRemoveAdsStat", sent);
        Assert.DoesNotContain("AdsRemovedStat", sent);
    }

    [Fact]
    public void RateUsStarOpensTheFeedbackScreenWhoseReturnBringsBackRateUsOverTheTitle()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click RATE US");
        Game.Run("click star4");
        Assert.IsType<FeedbackState>(machine.currentState);
        // While feedback is open the rating stars are gone; the first return brings the rate-us
        // screen back, the second the title.
        Assert.DoesNotContain("star4", Game.Screen());

        Game.Run("click returnButton");
        Assert.IsType<RateUsState>(machine.currentState);
        Assert.Contains("star4", Game.Screen());

        Game.Run("click returnButton");
        Assert.IsType<TitleState>(machine.currentState);
    }

    static string WorldName(string screen)
    {
        // First throws if the dump has no world-name line.
        return screen.Split('\n').First(line => line.Contains("text worldName"));
    }

    // The brightness of each world model the carousel shows, lowest first.
    static float[] Brightnesses()
    {
        return UnityEngine.Object.FindObjectsOfType<LevelRepresentation>()
            .Select(model => model.GetComponentInChildren<MeshRenderer>().material.GetFloat("_Brightness")).OrderBy(b => b).ToArray();
    }

    // The carousel's model of a world: the selected one is lit, the others dimmed.
    static float Brightness(string world)
    {
        // Unity names instantiated models after their prefab plus "(Clone)"; First throws if the
        // world has no model.
        return UnityEngine.Object.FindObjectsOfType<LevelRepresentation>().First(model => model.name == world + "(Clone)")
            .GetComponentInChildren<MeshRenderer>().material.GetFloat("_Brightness");
    }
}
