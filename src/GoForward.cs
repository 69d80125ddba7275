/*
 * Tells the navigator to move forward and succeeds on the same tick.
 */
using UnityEngine;

public class GoForward : Mobs.MobNode
{
    public GoForward(Mobs.Mob mob) : base(mob)
    {
    }

    public override void Update()
    {
        mob.navigator.GoForward();
        status = Common.BehaviourTrees.Status.SUCCESS;
    }
}
