/*
 * Waits a random time between from and to. It reports failure until that time has passed, then
 * success.
 */
using UnityEngine;
using Mobs;
using Common.BehaviourTrees;

internal class WaitNode : MobNode
{
    private float from;
    private float to;

    private float endTime;

    public WaitNode(Mob mob, float fromDuration, float toDuration) : base(mob)
    {
        from = fromDuration;
        to = toDuration;
    }

    public WaitNode(Mob mob, float duration) : base(mob)
    {
        from = to = duration;
    }

    public override void Update()
    {
        // Any status other than FAILURE starts a new wait, including the SUCCESS of a finished
        // one. With from 2 and to 5 at time 10, the end falls between 12 and 15.
        if (status != Status.FAILURE)
        {
            endTime = Time.time + Random.Range(from, to);
            status = Status.FAILURE;
            return;
        }

        // The status stays FAILURE until the first tick after endTime, which turns it into
        // SUCCESS.
        if (Time.time > endTime)
        {
            status = Status.SUCCESS;
            return;
        }
    }
}
