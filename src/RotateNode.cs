/*
 * While the forward indicator touches a non-terrain collider, turns the mob left and reports
 * failure so the turn repeats on later ticks. Succeeds once the way ahead is clear.
 */
using UnityEngine;

public class RotateNode : Mobs.MobNode
{
    public RotateNode(Mobs.Mob mob) : base(mob)
    {
    }

    public override void Update()
    {
        if (mob.forwardObstacleIndicator.active && mob.forwardObstacleIndicator.activeCollider.gameObject.layer != LayerConst.GetTerrainLayer())
        {
            mob.navigator.RotateLeft();
            status = Common.BehaviourTrees.Status.FAILURE;
        }
        else
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
    }
}
