/*
 * Opens popup states on the state machine that Game.Start returns, steps the engine with
 * EngineHost, then reads the rendered screen text from Game.Screen or the machine's current state.
 * Game.Run drives clicks by button name. The screen text lists the state stack and each visible
 * element as its kind, name and quoted text, and the asserts match against that.
 */
using System;
using Common.Managers;
using Menu;
using UnityEngine;
using Xunit;

public class PopupTests
{
    [Fact]
    public void GenericPopupShowsItsTextAndOnlyTheButtonsWithActions()
    {
        StateMachineManager machine = Game.Start();
        bool ok = false;
        // Only the first action is given and the second is null; the asserts below expect a popup
        // with no cancelButton at all.
        machine.PushState<GenericPopupState>(GenericPopupState.GenericPopupStart.OnlyTextAndActions("Build here?", () => ok = true, null));
        // One frame lets the popup build its view before the screen is read.
        EngineHost.Frame();

        string screen = Game.Screen();
        // The stack is listed from the bottom up, so the popup sits over TitleState.
        Assert.Contains("states TitleState > GenericPopupState", screen);
        Assert.Contains("text mainText \"Build here?\"", screen);
        Assert.Contains("button okButton \"OK\"", screen);
        Assert.DoesNotContain("cancelButton", screen);
        Game.Run("click okButton");
        Assert.True(ok);
    }

    [Fact]
    public void WaitStatePopsAfterItsTimeInRealTimeOrWhenItsCallbackIsDone()
    {
        StateMachineManager machine = Game.Start();
        machine.PushState<PauseState>();
        // Time scale is already zero here, yet the wait still ends after 1 s of engine time: at
        // 0.9 s it is still current, and at 1.1 s it has popped back to PauseState.
        machine.PushState<WaitState>(new WaitState.WaitStartParameter(true, Color.black, 1f));
        Assert.Equal(0f, Time.timeScale);
        EngineHost.Run(0.9f);
        Assert.IsType<WaitState>(machine.currentState);
        EngineHost.Run(0.2f);
        Assert.IsType<PauseState>(machine.currentState);

        Action done = null;
        // This overload hands a completion action to the given delegate, and the state stays
        // current until that action is called, even after 5 s.
        machine.PushState<WaitState>(new WaitState.WaitStartParameter(true, Color.black, call => done = call));
        EngineHost.Run(5f);
        Assert.IsType<WaitState>(machine.currentState);
        done();
        Assert.IsType<PauseState>(machine.currentState);

        // With no parameter the wait has ended by 3.1 s.
        machine.PushState<WaitState>();
        EngineHost.Run(3.1f);
        Assert.IsType<PauseState>(machine.currentState);
    }

    [Fact]
    public void StateStartedInsideAPushMayPopItselfAndTheViewBelowComesBack()
    {
        StateMachineManager machine = Game.Start();
        machine.PushState<RateUsState>();
        // The completion action is called at once, while the push is still running, so the wait
        // pops itself and RateUsState is current with its view shown again.
        machine.PushState<WaitState>(new WaitState.WaitStartParameter(false, Color.black, call => call()));
        EngineHost.Frame();

        Assert.IsType<RateUsState>(machine.currentState);
        Assert.Contains("button returnButton", Game.Screen());
        Game.Run("click returnButton");
        Assert.IsType<TitleState>(machine.currentState);
    }

    [Fact]
    public void GetForAdPopupRunsItsRewardOnceTheVideoIsWatched()
    {
        StateMachineManager machine = Game.Start();
        int coins = 0;
        // The reward runs only after the watch button is clicked; in the test host that click
        // finishes the video at once.
        machine.PushState<GetForAdPopupState>(new GetForAdPopupState.GetForAdPopupStartParameter { mainString = "Get 100 coins", onAdWatched = () => coins += 100 });
        EngineHost.Frame();

        Assert.Contains("button watchAdButton \"WATCH VIDEO\"", Game.Screen());
        Game.Run("click watchAdButton");
        Assert.Equal(100, coins);
    }

    // Taps in quick succession ask for one video and give one reward; a tap after the wait asks again.
    [Fact]
    public void GetForAdPopupGivesOneRewardForQuickRepeatedTaps()
    {
        StateMachineManager machine = Game.Start();
        int coins = 0;
        machine.PushState<GetForAdPopupState>(new GetForAdPopupState.GetForAdPopupStartParameter { mainString = "Get 100 coins", onAdWatched = () => coins += 100 });
        EngineHost.Frame();

        Game.Run("click watchAdButton");
        // The second click comes before any wait, so it adds no second reward.
        Game.Run("click watchAdButton");
        Assert.Equal(100, coins);
        // After 4.5 s a click asks for a video again and pays a second time, 100 + 100 = 200.
        EngineHost.Run(4.5f);
        Game.Run("click watchAdButton");
        Assert.Equal(200, coins);
    }

    [Fact]
    public void ToastShowsOnTopAndGoesAwayAfterItsSeconds()
    {
        Game.Start();
        // Toasts come from ToastManager, not from the state machine, and still show on the screen
        // once a frame has run.
        Manager.Get<ToastManager>().ShowToast("NOT ENOUGH COINS!", 2f);
        EngineHost.Frame();
        Assert.Contains("text text \"NOT ENOUGH COINS!\"", Game.Screen());
        EngineHost.Run(2.1f);
        Assert.DoesNotContain("NOT ENOUGH COINS!", Game.Screen());
    }
}
