// The player, its movement, camera and the gameplay HUD, through the scenes the start builds.
using Common.Managers;
using Menu;
using PlayerMovement;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks player movement modes, the camera and the gameplay HUD by driving the game from its title
/// screen. StartGameplay goes from Play through the intro into gameplay, then WaitForGround runs
/// frames until a downward ray finds ground under the player. Player and Position read from
/// WorldSupervisor on every call, so they follow teleports. Asserts check both the controller's
/// state and lines of screen text such as "moving Walking".
/// </summary>
public class PlayerTests
{
    // The title's Play, the first world, the intro skipped: the player stands in the world's HUD.
    static StateMachineManager StartGameplay()
    {
        StateMachineManager machine = Game.Start();
        Game.Run("click Play");
        // The tap at 400,300 picks the first world, and the intro is skipped 0.2 s later.
        Game.Run("tap 400 300");
        EngineHost.Run(0.2f);
        Game.Run("click introSkip");
        EngineHost.Run(1.5f);
        // Pages still open after the intro are closed before the state is checked.
        Game.ClosePages();
        Assert.IsType<GameplayState>(machine.currentState);
        WaitForGround();
        return machine;
    }

    // Chunk meshes are made on worker threads: frames run until the ground under the player is there.
    static void WaitForGround()
    {
        // The ray starts 100 m above the player and reaches 400 m down using the furniture mask.
        // Each of up to 300 tries sleeps 10 ms, giving worker threads real time between frames.
        for (int i = 0; i < 300 && !Physics.Raycast(Position() + Vector3.up * 100f, Vector3.down, 400f, LayerConst.GetFurnitureMask()); i++)
        {
            System.Threading.Thread.Sleep(10);
            EngineHost.Frame();
        }
        EngineHost.Run(0.2f);
    }

    static PlayerController Player()
    {
        return WorldSupervisor.instance.GetPlayerScript();
    }

    static Vector3 Position()
    {
        return Player().playerObject.transform.position;
    }

    [Fact]
    public void TheStickWalksThePlayerForwardOnTheGround()
    {
        StartGameplay();
        Vector3 start = Position();
        Vector3 forward = Player().playerObject.transform.forward;

        Game.Run("stick 0 1 2");

        Vector3 moved = Position() - start;
        Assert.Equal(MovementMode.Walking, Player().currentMovementMode);
        // The horizontal displacement, projected on the starting forward direction, must be more
        // than 5 m.
        Assert.True(Vector3.Dot(new Vector3(moved.x, 0, moved.z), forward) > 5f, "moved " + moved);
        Assert.Contains("moving Walking", Game.Screen());
    }

    [Fact]
    public void JumpLiftsTheWalkingPlayerAndItComesBackToTheGround()
    {
        StartGameplay();
        float ground = Position().y;

        Game.Run("hold Jump 0.2");
        // A 0.2 s hold must lift the player more than 0.5 m.
        Assert.True(Position().y > ground + 0.5f, "jumped from " + ground + " to " + Position().y);

        EngineHost.Run(2f);
        // The player must be back at the starting height, compared to one decimal place.
        Assert.Equal(ground, Position().y, 1);
        Assert.Equal(MovementMode.Walking, Player().currentMovementMode);
    }

    [Fact]
    public void TheFlyButtonOffersFlightForAnAdAndWatchingFliesUntilTheTimerEnds()
    {
        StateMachineManager machine = StartGameplay();
        Assert.Contains("button Fly \"FLY\"", Game.Screen());
        Assert.DoesNotContain("image FlyUp", Game.Screen());

        Game.Run("click Fly");
        Assert.IsType<PromoPopupState>(machine.currentState);
        // The promo popup stops game time.
        Assert.Equal(0f, Time.timeScale);
        Game.Run("click watchButton");
        EngineHost.Run(0.2f);

        Game.ClosePages();

        Assert.IsType<GameplayState>(machine.currentState);
        Assert.Equal(MovementMode.Flying, Player().currentMovementMode);
        float flyingTime = Manager.Get<ModelManager>().promoSettings.GetFlyingTime();
        // Watching starts the flight timer, which must be within the last second of the flying
        // time.
        Assert.InRange(Manager.Get<TimerManager>().GetTimeLeft(PlayerController.FLIGHT_TIMER), flyingTime - 1f, flyingTime);
        string screen = Game.Screen();
        Assert.Contains("image FlyUp", screen);
        Assert.Contains("image FlyDown", screen);
        Assert.DoesNotContain("image Jump", screen);
        Assert.Contains("button Fly \"9:5", screen);

        float height = Position().y;
        Game.Run("hold FlyUp 1");
        // Holding FlyUp for 1 s must climb more than 3 m.
        Assert.True(Position().y > height + 3f, "rose from " + height + " to " + Position().y);

        // The flight ends with its timer: the player walks again and the HUD shows the walking buttons.
        Manager.Get<TimerManager>().SetTimer(PlayerController.FLIGHT_TIMER, 0.5f, false, false);
        // The 0.5 s timer set above has run out within this second.
        EngineHost.Run(1f);
        Assert.Equal(MovementMode.Walking, Player().currentMovementMode);
        Assert.Contains("image Jump", Game.Screen());
        Assert.DoesNotContain("image FlyUp", Game.Screen());
    }

    [Fact]
    public void ThePlayerStandsStillWhileAPopupPausesTheGame()
    {
        StateMachineManager machine = StartGameplay();
        Game.Run("click Fly");
        Vector3 start = Position();

        // A raw touch begins at 200,200 and moves to 200,300 for a second, then all touches are
        // cleared.
        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(200, 200), phase = TouchPhase.Began });
        EngineHost.Frame();
        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(200, 300), phase = TouchPhase.Moved });
        EngineHost.Run(1f);
        EngineHost.SetTouches();

        Assert.IsType<PromoPopupState>(machine.currentState);
        // Only x and z are compared, and they must not change while the popup is up.
        Assert.Equal(new Vector2(start.x, start.z), new Vector2(Position().x, Position().z));
    }

    [Fact]
    public void WalkingIntoDeepWaterSwimsAndLandWalksAgain()
    {
        StartGameplay();
        Vector3 land = Position();
        // Out to sea in steps, the chunks streaming in around the player.
        for (int step = 1; step <= 20 && Player().currentMovementMode == MovementMode.Walking; step++)
        {
            // Each step places the player 15 m further out, up to 300 m. The loop stops at the
            // first step where the player no longer walks.
            Player().playerObject.transform.position = land + new Vector3(0, 0, 15f * step);
            WaitForGround();
        }

        Assert.Equal(MovementMode.Swimming, Player().currentMovementMode);
        Assert.Contains("image FlyUp", Game.Screen());
        Assert.Contains("moving Swimming", Game.Screen());
        // The swimming preset holds: a swimmer tops out at its 12 m/s and glides on when the stick is let go.
        Rigidbody body = Player().playerObject.GetComponent<Rigidbody>();
        Game.Run("stick 0 1 1");
        // Speed must lie between 11 and 12.01 m/s.
        Assert.InRange(body.velocity.magnitude, 11f, 12.01f);
        EngineHost.Run(0.3f);
        Assert.Equal(MovementMode.Swimming, Player().currentMovementMode);
        // After 0.3 s with no stick input, the player still swims faster than 10 m/s.
        Assert.True(body.velocity.magnitude > 10f, "at " + body.velocity);

        // Moving back to the starting point on land must return the player to walking and hide
        // FlyUp.
        Player().playerObject.transform.position = land;
        WaitForGround();
        Assert.Equal(MovementMode.Walking, Player().currentMovementMode);
        Assert.DoesNotContain("image FlyUp", Game.Screen());
    }

    [Fact]
    public void TheCameraButtonsSwitchTheViewAndADragOrbitsIt()
    {
        StartGameplay();
        Transform camera = Camera.main.transform;
        // The first-person button stays hidden until developer mode is turned on from the menu.
        Assert.DoesNotContain("button CameraFirst", Game.Screen());
        Game.Run("menu Developer mode");
        Assert.True(Vector3.Distance(camera.position, Position()) > 2f);

        Game.Run("click CameraFirst");
        EngineHost.Run(0.2f);
        Assert.Equal(CameraType.FirstPerson, Player().currentCameraType);
        // The first-person camera must sit within 0.5 m of a point 1.6 m above the player.
        Assert.True(Vector3.Distance(camera.position, Position() + new Vector3(0, 1.6f, 0)) < 0.5f, "camera at " + camera.position + ", player at " + Position());
        Assert.Contains("button CameraThird", Game.Screen());
        Assert.DoesNotContain("button CameraFirst", Game.Screen());

        Game.Run("click CameraThird");
        EngineHost.Run(0.2f);
        Assert.Equal(CameraType.ThirdPerson, Player().currentCameraType);

        // Dragging on the rotate area turns the camera, and the player turns with it.
        float yaw = Player().playerObject.transform.eulerAngles.y;
        // A 300 px drag to the left across the rotate area.
        Game.Run("drag 1000 360 700 360");
        Assert.NotEqual(yaw, Player().playerObject.transform.eulerAngles.y);
        // Player and camera yaw must match to one decimal place.
        Assert.Equal(Player().playerObject.transform.eulerAngles.y, camera.eulerAngles.y, 1);
    }

    [Fact]
    public void InFirstPersonADragTurnsThePlayerAndTheStickWalksTheNewWay()
    {
        StartGameplay();
        Game.Run("menu Developer mode");
        Game.Run("click CameraFirst");
        EngineHost.Run(0.2f);

        // A 900 px leftward drag in first person.
        Game.Run("drag 1000 360 100 360");
        Vector3 forward = Player().playerObject.transform.forward;
        // The player must face more than 10 degrees away from world forward.
        Assert.True(Vector3.Angle(Vector3.forward, forward) > 10f, "facing " + forward);
        Vector3 start = Position();
        Game.Run("stick 0 1 1");

        Vector3 moved = Position() - start;
        // Horizontal movement must lie within 10 degrees of the new facing.
        Assert.True(Vector3.Angle(new Vector3(moved.x, 0, moved.z), forward) < 10f, "moved " + moved + ", facing " + forward);
    }

    [Fact]
    public void WhilePlacingABuildingTheHudShowsOnlyApplyAndCancel()
    {
        StartGameplay();
        Game.Run("click Build");
        Game.Run("click buildButton");
        EngineHost.Run(1f);

        string screen = Game.Screen();
        // While placing, the HUD reports no movement mode and offers apply, but neither Fly nor
        // Jump.
        Assert.Contains("moving None", screen);
        Assert.Contains("button apply", screen);
        Assert.DoesNotContain("button Fly", screen);
        Assert.DoesNotContain("image Jump", screen);

        // Cancel ends the placing (a static flag of the placer) and the walking buttons come back.
        Game.Run("click cancel");
        Assert.Contains("image Jump", Game.Screen());
    }

    [Fact]
    public void TheHudOpensTheBagAndShowsTheModuleOfWhatThePlayerLooksAt()
    {
        StateMachineManager machine = StartGameplay();
        Game.Run("click BagMenu");
        Assert.IsType<BagState>(machine.currentState);
        // The bag state is popped and a frame runs to return to the HUD.
        machine.PopState();
        EngineHost.Frame();

        // Something to interact with right where the camera looks.
        Transform camera = Camera.main.transform;
        GameObject thing = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // A cube is placed 4 m along the camera's forward direction.
        thing.transform.position = camera.position + camera.forward * 4f;
        thing.AddComponent<Interactable>().moduleToShow = GameplayModules.Interaction;
        EngineHost.Run(0.2f);

        GameplayState gameplay = (GameplayState)machine.currentState;
        Assert.True(gameplay.IsSpawnedAndActive(GameplayModules.Interaction));
        Assert.Contains("button interactionButton", Game.Screen());
        // The interaction module is parented under LooseModulesGroup.
        Assert.Equal("LooseModulesGroup", gameplay.GetModule(GameplayModules.Interaction).transform.parent.name);

        // Destroying the cube must hide the module and its button again.
        Object.Destroy(thing);
        EngineHost.Run(0.2f);
        Assert.False(gameplay.IsSpawnedAndActive(GameplayModules.Interaction));
        Assert.DoesNotContain("button interactionButton", Game.Screen());
    }

    [Fact]
    public void TheStickMovesToWhereAFingerPressesTheAnalogArea()
    {
        StartGameplay();
        RectTransform stick = Object.FindObjectOfType<Common.GameUI.AnalogController>().GetComponent<RectTransform>();
        // Clicking at 200,300 on AnalogPlaceChanger must put the stick's anchored position at
        // exactly that point.
        Game.Run("click AnalogPlaceChanger 200 300");
        Assert.Equal(new Vector2(200, 300), stick.anchoredPosition);
        // It lands under the finger however the HUD anchors it, here to the screen's centre.
        stick.anchorMin = stick.anchorMax = new Vector2(0.5f, 0.5f);
        // The stick is first moved to 200,300, so the next click must move it to 300,200.
        stick.position = new Vector3(200, 300, 0);
        Game.Run("click AnalogPlaceChanger 300 200");
        Assert.Equal(new Vector2(300, 200), (Vector2)stick.position);
    }

    // A speed multiple scales the forward push and the climb once, as it scales the sideways push.
    [Fact]
    public void AtDoubleSpeedTheFlyerMovesAndClimbsTwiceAsFast()
    {
        StartGameplay();
        Game.Run("click Fly");
        Game.Run("click watchButton");
        EngineHost.Run(0.2f);
        Game.ClosePages();
        Rigidbody body = Player().playerObject.GetComponent<Rigidbody>();
        // Index 0 holds the speeds at multiple 1 and index 1 the speeds at multiple 2.
        float[] forward = new float[2];
        float[] up = new float[2];
        for (int i = 0; i < 2; i++)
        {
            Player().movementController.SetSpeedMultipler(i + 1);
            // One second of running after each multiple change, and again before the climb, lets
            // the speed settle.
            EngineHost.Run(1f);
            Game.Run("stick 0 1 0.1");
            forward[i] = body.velocity.magnitude;
            EngineHost.Run(1f);
            Game.Run("hold FlyUp 0.1");
            up[i] = body.velocity.y;
        }
        // Both ratios must be within 1.6 to 2.4, which is 2 ± 20%.
        Assert.InRange(forward[1] / forward[0], 1.6f, 2.4f);
        Assert.InRange(up[1] / up[0], 1.6f, 2.4f);
    }
}
