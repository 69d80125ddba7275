/*
 * Runs a round of duck shooting. StartGame swaps in a cloned camera under cameraTransform, hides
 * the player and starts the first duck cycle. Update counts down how long the duck stays up and
 * spends a chance when that time runs out, while OnTap either scores a hit or spends a chance.
 * Each cycle is a coroutine that plays the hide or shot clip, waits, moves the duck to a random x
 * and only then marks it showing. When the chances are gone, ForceEnd cancels through the current
 * TapMinigameState, and EndGame pays out and restores the player, mode and main camera.
 */
using UnityEngine;
using System.Collections;

using Common.Util;
using Common.Managers;
using Menu;

public class DuckShootMinigame : TapMinigame
{
    public GameObject duck;
    public Animator duckAnimator;
    public ParticleSystem duckHitFx;
    public ParticleSystem gunShotFx;
    public CameraShaker cameraShaker;
    public int hits = 0;
    /// <summary>
    /// Delay in seconds before the next duck rises, drawn from minInterval to maxInterval.
    /// </summary>
    float timeToNextDuck = 0;
    /// <summary>
    /// Seconds the current duck stays up. Any positive value makes a tap count as a hit, so the
    /// value is zeroed as soon as a duck starts hiding.
    /// </summary>
    float currentDuckTime = 0;
    bool playing;
    public float duckMinX = -1.18f;
    public float duckMaxX = 1.09f;
    public float minInterval = 0.4f;
    public float maxInterval = 2.5f;
    public float minShowingTime = 0.5f;
    public float maxShowingTime = 3.0f;
    public float duckSpeed = 0.1f;
    bool duckMoving = false;
    bool duckShowing = false;
    /// <summary>
    /// Starts at 3, and both a missed tap and a duck that times out take one.
    /// </summary>
    public int chancesLeft = 3;
    /// <summary>
    /// Read from the config on every access, not cached.
    /// </summary>
    public override int ticketCost { get { return Manager.Get<ModelManager>().minigameSettings.GetConfigForName("duckshooting").entryCost; } }
    public GameObject gun;
    Animator gunAnimator;
    Coroutine duckCycle;

    public override void Restart()
    {
        playing = false;
        timeToNextDuck = 0;
        currentDuckTime = 0;
        hits = 0;
        chancesLeft = 3;
        // Clears unconsumed triggers first, so a stale reset or shoot cannot fire after the hide.
        ResetAllTriggers();
        duckAnimator.SetTrigger("hide");
    }

    private void Start()
    {
        gun.SetActive(false);
    }

    void ResetAllTriggers()
    {
        duckAnimator.ResetTrigger("reset");
        duckAnimator.ResetTrigger("hide");
        duckAnimator.ResetTrigger("shoot");
    }

    public override void StartGame()
    {
        base.StartGame();

        TapMinigameState state = Manager.Get<StateMachineManager>().currentState as TapMinigameState;

        state.UpdateChances(chancesLeft);
        state.UpdateScore(hits);

        // Saved so EndGame can put the player back in this mode.
        playerModeToReturn = WorldSupervisor.instance.GetPlayerScript().currentPlayerMode;

        // The main camera is cloned, not moved, so EndGame can simply reactivate it. The clone
        // sits at cameraTransform with a zeroed local pose, and SkyCamera follows it.
        newCam = GameObject.Instantiate(CameraCache.mainCamera.gameObject);
        newCam.transform.SetParent(cameraTransform);
        newCam.transform.localPosition = Vector3.zero;
        newCam.transform.localRotation = Quaternion.identity;
        SkyCamera.instance.SetTarget(newCam.transform);

        CameraCache.mainCamera.gameObject.SetActive(false);
        WorldSupervisor.instance.GetPlayerObject().SetActive(false);

        cameraShaker.Init();
        gun.SetActive(true);
        gunAnimator = gun.GetComponentInChildren<Animator>();
        // The first cycle starts before playing is set, and Update ignores everything until then.
        RandomizeDuck();
        playing = true;
    }

    public override void EndGame()
    {
        if (duckCycle != null)
        {
            StopCoroutine(duckCycle);
        }
        playing = false;
        gun.SetActive(false);
        OnReward();
        Destroy(newCam);
        WorldSupervisor.instance.GetPlayerObject().SetActive(true);
        WorldSupervisor.instance.GetPlayerScript().ChangePlayerMode(playerModeToReturn);
        CameraCache.mainCamera.gameObject.SetActive(true);
        SkyCamera.instance.SetTarget(CameraCache.mainCamera.transform);
    }

    public override void OnReward()
    {
        // For example, 7 hits at a rewardPerPoint of 10 pay 70 soft currency.
        int rewardPerPoint = Manager.Get<ModelManager>().minigameSettings.GetConfigForName("duckshooting").rewardPerPoint;
        int pointsReward = hits * rewardPerPoint;
        Manager.Get<SoftCurrencyManager>().OnCurrencyChange(pointsReward);

        // A payout of 70 against a cost of 50 gives true and a difference of 20.
        new LowPolyStatSender.MinigameFinishedStat("duckshooting", pointsReward > ticketCost, Mathf.Abs(pointsReward - ticketCost));
    }

    public Transform cameraTransform;

    private GameObject newCam;

    private PlayerMode playerModeToReturn;

    void Update()
    {
        if (!playing)
            return;
        if (duckShowing)
        {
            // ForceEnd leaves the minigame state, so Update returns after it.
            if (currentDuckTime <= 0)
            {
                chancesLeft--;
                if (chancesLeft <= 0)
                {
                    ForceEnd();
                    return;
                }
                TapMinigameState state = Manager.Get<StateMachineManager>().currentState as TapMinigameState;
                state.UpdateChances(chancesLeft);
                // StartCoroutine runs HideAndMoveDuckRoutine up to its first yield at once,
                // clearing duckShowing, so this branch fires only once for each expired duck.
                RandomizeDuck();
            }
            else if (duckMoving)
            {
                MoveDuck();
            }
            // The countdown uses scaled frame time, while the coroutine waits use real time.
            currentDuckTime -= Time.deltaTime;
        }
    }

    public override void OnTap()
    {
        gunShotFx.Play();
        WorldSupervisor.instance.playerController.soundSource.PlayEffect("ShotgunShoot");
        // The shake starts only when the gun has an Animator.
        if (gunAnimator)
        {
            gunAnimator.SetTrigger("shot");
            cameraShaker.shakeModifier.StartShake();
        }
        // The routine sets currentDuckTime before the rising clip ends, so a tap on a duck that is
        // still rising counts as a hit, and a tap on a hiding duck counts as a miss.
        if (currentDuckTime > 0)
        {
            OnSuccesfulTap();
        }
        else
        {
            OnFailedTap();
        }
    }

    public override void OnFailedTap()
    {
        chancesLeft--;
        TapMinigameState state = Manager.Get<StateMachineManager>().currentState as TapMinigameState;
        state.UpdateChances(chancesLeft);
        // Here the UI is updated before the end check, which is the reverse of the order in
        // Update.
        if (chancesLeft <= 0)
        {
            ForceEnd();
        }
    }

    public override void OnSuccesfulTap()
    {
        TapMinigameState state = Manager.Get<StateMachineManager>().currentState as TapMinigameState;
        hits++;
        state.UpdateScore(hits);
        duckHitFx.Play();

        // Cleared so that the shoot trigger is not combined with a pending hide or reset.
        ResetAllTriggers();
        RandomizeDuck(true);
    }

    void RandomizeDuck(bool hit = false)
    {
        timeToNextDuck = UnityEngine.Random.Range(minInterval, maxInterval);
        if (duckCycle != null)
        {
            StopCoroutine(duckCycle);
        }
        duckCycle = StartCoroutine(HideAndMoveDuckRoutine(hit));
    }

    void HideDuck()
    {
        if (duckShowing)
            StartCoroutine(HideDuckCoroutine());
    }

    IEnumerator HideDuckCoroutine()
    {
        duckShowing = false;
        ResetAllTriggers();
        duckAnimator.SetTrigger("hide");
        yield return new WaitForSecondsRealtime(duckAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
    }

    /// <summary>
    /// One duck cycle: it plays the hit or hide clip, waits that clip's length plus timeToNextDuck,
    /// then repositions the duck and plays reset.
    /// </summary>
    IEnumerator HideAndMoveDuckRoutine(bool hit)
    {
        duckShowing = false;
        currentDuckTime = 0;
        ResetAllTriggers();
        if (hit)
        {
            duckAnimator.SetTrigger("shoot");
        }
        else
        {
            duckAnimator.SetTrigger("hide");
        }

        yield return new WaitForSecondsRealtime(duckAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
        yield return new WaitForSecondsRealtime(timeToNextDuck);
        timeToNextDuck = UnityEngine.Random.Range(minInterval, maxInterval);
        currentDuckTime = UnityEngine.Random.Range(minShowingTime, maxShowingTime);
        // The integer Range returns 0 to 99, so only 51 to 99 make the duck move, which is 49
        // cases in 100.
        duckMoving = UnityEngine.Random.Range(0, 100) > 50;
        // Only x is randomized, and y and z keep the duck's current local values.
        var randomX = UnityEngine.Random.Range(duckMinX, duckMaxX);
        var randomPos = new Vector3(randomX, duck.transform.localPosition.y, duck.transform.localPosition.z);
        duck.transform.localPosition = randomPos;
        duckAnimator.SetTrigger("reset");
        yield return new WaitForSecondsRealtime(duckAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
        // Set only after the reset clip's length, so Update neither counts down nor moves a duck
        // that is still rising.
        duckShowing = true;
    }

    /// <summary>
    /// Either +1 or -1, flipped whenever the duck reaches or passes an x bound.
    /// </summary>
    float duckDirection = 1;

    void MoveDuck()
    {
        var currPos = duck.transform.localPosition;
        if (currPos.x <= duckMinX || duck.transform.localPosition.x >= duckMaxX)
            duckDirection *= -1;
        // Each frame moves 0.1 times duckSpeed (0.01 units at the default of 0.1), regardless of
        // frame time.
        duck.transform.localPosition += new Vector3(0.1f, 0) * (duckSpeed * duckDirection);
    }

    /// <summary>
    /// Both the timeout in Update and OnFailedTap end the round here.
    /// </summary>
    void ForceEnd()
    {
        TapMinigameState state = Manager.Get<StateMachineManager>().currentState as TapMinigameState;
        state.OnCancel();
    }
}
