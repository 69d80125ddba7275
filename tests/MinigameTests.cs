// The paid minigames beside the start: the duck stand and the dunk tank, through the HUD's module and
// the tap-minigame screen.
using Common.Managers;
using Menu;
using UnityEngine;
using Xunit;

public class MinigameTests
{
    static int Coins()
    {
        return Manager.Get<SoftCurrencyManager>().softCurrency;
    }

    // From gameplay (past any tutorial page) to the stand: the duck stand is a strafe to the right, the
    // dunk tank one further.
    static StateMachineManager ToStand(float strafe)
    {
        StateMachineManager machine = Game.Play();
        // Pages through up to ten tutorial pages while the screen still shows a rightButton.
        for (int i = 0; i < 10 && Game.Screen().Contains("rightButton"); i++)
        {
            Game.Run("click rightButton");
        }
        // Waits up to 300 frames, with a real 10 ms sleep before each, for a ThrowMinigame to
        // exist before walking.
        for (int i = 0; i < 300 && Object.FindObjectOfType<ThrowMinigame>() == null; i++)
        {
            System.Threading.Thread.Sleep(10);
            EngineHost.Frame();
        }
        // The invariant culture writes the strafe with a point, whatever the machine's locale.
        Game.Run("stick 1 0 " + strafe.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // The stand's module is showing, with a ticket of 10.
        Assert.Contains("text costText \"10\"", Game.Screen());
        return machine;
    }

    [Fact]
    public void DuckShootingPaysTheTicketThenHitsTimesTheReward()
    {
        StateMachineManager machine = ToStand(0.5f);
        int before = Coins();
        Game.Run("click useButton");
        Assert.IsType<TapMinigameState>(machine.currentState);
        // Entering the game takes the ticket at once, and the main camera is no longer the one
        // named "Main Camera".
        Assert.Equal(before - 10, Coins());
        Assert.False(Camera.main == null || Camera.main.name == "Main Camera");

        EngineHost.Run(3f);
        Game.Run("click tapButton");
        Assert.Contains("text scoreText \"1\"", Game.Screen());
        // At most 20 taps, half a second apart, until the game leaves TapMinigameState.
        for (int i = 0; i < 20 && machine.currentState is TapMinigameState; i++)
        {
            Game.Run("click tapButton");
            EngineHost.Run(0.5f);
        }
        Assert.IsType<GameplayState>(machine.currentState);
        DuckShootMinigame duck = Object.FindObjectOfType<DuckShootMinigame>();
        Assert.True(duck.hits >= 1);
        // Each hit pays 10, so the coins end at the start minus the ticket plus hits times 10.
        Assert.Equal(before - 10 + duck.hits * 10, Coins());
        Assert.True(WorldSupervisor.instance.GetPlayerObject().activeSelf);
    }

    [Fact]
    public void AMissedTapCostsAChance()
    {
        StateMachineManager machine = ToStand(0.5f);
        Game.Run("click useButton");
        // A round starts with three chances, and an immediate tap with no duck to hit scores 0 and
        // drops to two.
        Assert.Contains("chance3", Game.Screen());
        Game.Run("click tapButton");
        string screen = Game.Screen();
        Assert.Contains("text scoreText \"0\"", screen);
        Assert.Contains("chance2", screen);
        Assert.DoesNotContain("chance3", screen);
    }

    // Runs frames until the duck stand's duck plays its rising clip.
    static void UntilTheDuckRises()
    {
        Animator duck = Object.FindObjectOfType<DuckShootMinigame>().duckAnimator;
        // Bounded at 150 frames, so a duck that never rises ends the wait and the asserts that
        // follow fail.
        for (int i = 0; i < 150 && duck.GetCurrentAnimatorClipInfo(0)[0].clip.name != "reset"; i++)
        {
            EngineHost.Frame();
        }
    }

    [Fact]
    public void AHitOnARisingDuckCostsNoChance()
    {
        StateMachineManager machine = ToStand(0.5f);
        Game.Run("click useButton");
        UntilTheDuckRises();
        // A tap 0.2 s into the rise scores 1 and leaves all three chances.
        EngineHost.Run(0.2f);
        Game.Run("click tapButton");
        EngineHost.Run(1f);
        string screen = Game.Screen();
        Assert.Contains("text scoreText \"1\"", screen);
        Assert.Contains("chance3", screen);
    }

    [Fact]
    public void ANewRoundStartsWithoutTheLastRoundsDuck()
    {
        StateMachineManager machine = ToStand(0.5f);
        Game.Run("click useButton");
        UntilTheDuckRises();
        // The round is left while its duck is rising; the new round, 0.6 s in, must still have
        // three chances.
        Game.Run("click returnButton");
        Game.Run("click useButton");
        EngineHost.Run(0.6f);
        Assert.Contains("chance3", Game.Screen());
    }

    [Fact]
    public void DunkTankHitPaysOnceAndEnds()
    {
        // The larger strafe of 0.85 reaches the dunk tank.
        StateMachineManager machine = ToStand(0.85f);
        int before = Coins();
        Game.Run("click useButton");
        Assert.IsType<TapMinigameState>(machine.currentState);
        EngineHost.Run(0.5f);
        Game.Run("click tapButton");
        // Two taps, yet the coins end at the start minus 10 plus 15: a hit pays once and the game
        // ends.
        Game.Run("click tapButton");
        EngineHost.Run(3f);
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Equal(before - 10 + 15, Coins());
    }

    [Fact]
    public void ReturnLeavesTheGameAndRestoresTheCamera()
    {
        StateMachineManager machine = ToStand(0.5f);
        Game.Run("click useButton");
        Game.Run("click returnButton");
        Assert.IsType<GameplayState>(machine.currentState);
        // Return brings back the camera named "Main Camera" and shows the player object again.
        Assert.Equal("Main Camera", Camera.main.name);
        Assert.True(WorldSupervisor.instance.GetPlayerObject().activeSelf);
    }

    [Fact]
    public void ReturnFromTheDunkTankShowsTheStandsUseButtonAgain()
    {
        StateMachineManager machine = ToStand(0.85f);
        Game.Run("click useButton");
        Game.Run("click returnButton");
        EngineHost.Run(0.5f);
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Contains("button useButton", Game.Screen());
    }

    [Fact]
    public void ShortOfCoinsTheTicketIsRefused()
    {
        StateMachineManager machine = ToStand(0.5f);
        // Changes the coins by the difference so they end at exactly 5; from 500, the change is
        // -495.
        Manager.Get<SoftCurrencyManager>().OnCurrencyChange(5 - Coins());
        Game.Run("click useButton");
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Equal(5, Coins());
        Assert.Contains("NOT ENOUGH COINS!", Game.Screen());
    }

    [Fact]
    public void DucksLeftUnshotUseUpTheChancesAndEndTheGame()
    {
        StateMachineManager machine = ToStand(0.5f);
        int before = Coins();
        Game.Run("click useButton");
        // 30 s with no taps ends the game by itself: the ticket stays paid and nothing is won.
        EngineHost.Run(30f);
        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Equal(before - 10, Coins());
        Assert.Equal("Main Camera", Camera.main.name);
    }
}
