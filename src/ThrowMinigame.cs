/*
 * Runs the dunk-tank throw game through TapMinigame's hooks. InitMinigame freezes the player and
 * moves them so the camera sits at cameraPos, and Restart spawns a ball circling in front of it. A
 * tap throws the ball, and its first collision either wins, paying out and ending after two
 * seconds, or misses and respawns after two seconds. The flags endingStarted, cannotShot and
 * startedSpawning keep taps, collisions and respawns from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using static LowPolyStatSender;
using Menu;
using UnityEngine;

public class ThrowMinigame : TapMinigame
{
    public override int ticketCost
    {
        get
        {
            // Read from the dunktank config on every access, so OnReward compares against the
            // current entry cost.
            return Manager.Get<ModelManager>().minigameSettings.GetConfigForName("dunktank").entryCost;
        }
    }

    public GameObject objectToThrow;

    private GameObject ballInstance;
    private GameObject parentObj;

    public GameObject cameraPos;
    public Animator animator;
    private bool endingStarted;

    private Vector3 calculatedPlayerPos;
    private Quaternion rot;
    private bool cannotShot;
    private bool startedSpawning;
    private Coroutine spawningCorutine;

    public override void InitMinigame(TapMinigameInit init)
    {
        base.InitMinigame(init);
        endingStarted = cannotShot = false;
        WorldSupervisor.instance.playerController.EnableMovement(false);
        GameObject playerObj = WorldSupervisor.instance.GetPlayerObject();
        rot = cameraPos.transform.rotation;

        // The player is shifted by the camera's current offset so the camera lands on cameraPos;
        // e.g. camera at (0,5,-10), player at the origin and cameraPos at (3,6,2) put the player
        // at (3,1,12).
        Vector3 difference = CameraCache.mainCamera.transform.position - playerObj.transform.position;
        calculatedPlayerPos = cameraPos.transform.position - difference;
        WorldSupervisor.instance.playerController.SetRot(cameraPos.transform.eulerAngles.y);
        playerObj.transform.position = calculatedPlayerPos;
        playerObj.transform.rotation = rot;
    }

    public override void OnTap()
    {
        if (cannotShot)
        {
            return;
        }
        // Blocks further taps until CreateBall re-enables shooting once the next ball is ready.
        cannotShot = true;
        base.OnTap();
        ThrowBall();
    }

    private void ThrowBall()
    {
        ballInstance.GetComponent<RoseMovement>().enabled = false;

        Rigidbody rb = ballInstance.GetComponent<Rigidbody>();
        rb.useGravity = true;
        rb.AddForce(cameraPos.transform.forward * 500);
        rb.AddForce(Vector3.up * 250);
    }

    IEnumerator SpawnNewBall()
    {
        // Several failed collisions before the respawn schedule only one replacement; CreateBall
        // clears the flag.
        if (!startedSpawning)
        {
            startedSpawning = true;
            yield return new WaitForSecondsRealtime(2);
            DestroyBall();
            // A hit during the wait starts the ending, so no new ball is made.
            if (!endingStarted)
            {
                CorutineProvider.instance.StartCoroutine(CreateBall());
            }
        }
    }

    IEnumerator EndGameAfterAnim()
    {
        yield return new WaitForSecondsRealtime(2);
        EndGame();
    }

    public override void OnFailedTap()
    {
        base.OnFailedTap();
        spawningCorutine = CorutineProvider.instance.StartCoroutine(SpawnNewBall());
    }

    public override void OnSuccesfulTap()
    {
        if (endingStarted)
        {
            return;
        }
        endingStarted = true;
        base.OnSuccesfulTap();
        animator.GetComponent<Animator>().SetTrigger("Hit");
        OnReward();
        CorutineProvider.instance.StartCoroutine(EndGameAfterAnim());
    }


    public override void OnReward()
    {

        int reward = Manager.Get<ModelManager>().minigameSettings.GetConfigForName("dunktank").rewardPerPoint;
        Manager.Get<SoftCurrencyManager>().OnCurrencyChange(reward);
        // The stat records whether the payout beat the fee and by how much: reward 15 against fee
        // 10 gives true and 5.
        new MinigameFinishedStat("dunktank", reward > ticketCost, Mathf.Abs(reward - ticketCost));
    }

    public override void StartGame()
    {
        base.StartGame();
        TapMinigameState state = Manager.Get<StateMachineManager>().currentState as TapMinigameState;
        // Needs TapMinigameState to be current; otherwise the as-cast yields null and this call
        // throws.
        state.SetUIElementsActive(false, false);
    }

    public override void EndGame()
    {
        base.EndGame();
        endingStarted = true;
        WorldSupervisor.instance.playerController.EnableMovement(true);

        // The coroutine is stopped on CorutineProvider because it was started there, which
        // prevents a pending respawn after leaving.
        if (spawningCorutine != null)
        {
            CorutineProvider.instance.StopCoroutine(spawningCorutine);
        }
        DestroyBall();

        Manager.Get<StateMachineManager>().SetState<GameplayState>(
            new GameplayStateStartParameter { showWait = false }
        );
    }

    IEnumerator CreateBall()
    {
        startedSpawning = false;
        parentObj = new GameObject("BallParent");
        ballInstance = Object.Instantiate(objectToThrow);
        ballInstance.transform.SetParent(cameraPos.transform);

        RoseMovement rm = ballInstance.AddComponent<RoseMovement>();
        rm.enabled = false;
        // The angle starts at zero, so the ball first sits at (r, 0, 2) local to cameraPos, which
        // is (1, 0, 2) with the default radius.
        rm.startPosition = new Vector3(0, 0, 2);
        ballInstance.transform.localPosition = rm.GetPosition();

        OnCollision col = ballInstance.AddComponent<OnCollision>();
        col.onCollision = collision =>
        {
            if (endingStarted)
            {
                return;
            }
            // Only an object named exactly Target wins; any other contact counts as a miss and
            // schedules a respawn.
            if (collision.gameObject.name == "Target")
            {
                OnSuccesfulTap();
            }
            else
            {
                OnFailedTap();
            }
            col.enabled = false;
        };
        rm.k = 3;
        // The ball holds still for a quarter second before it circles and accepts taps.
        yield return new WaitForSecondsRealtime(0.25f);

        rm.enabled = true;
        cannotShot = false;
    }

    void EnableRenderers(GameObject item, bool enable)
    {
        if (item == null)
        {
            return;
        }
        Renderer[] renders = item.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renders)
        {
            r.enabled = enable;
        }
    }

    void DestroyBall()
    {
        DestroyUtil.DestroyIfNotNull(ballInstance);
        DestroyUtil.DestroyIfNotNull(parentObj);
    }

    public override void Restart()
    {
        base.Restart();
        Time.timeScale = 1;
        DestroyBall();
        CorutineProvider.instance.StartCoroutine(CreateBall());
    }

    void Update()
    {
    }
}
