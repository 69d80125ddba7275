/*
 * Inverse of the no-obstacle check: succeeds only while the forward indicator touches a
 * non-terrain collider, and fails otherwise, including on terrain-only contact.
 */
using UnityEngine;

public class IsObstacleAhead : Mobs.MobNode
{
    private float range;

    public IsObstacleAhead(Mobs.Mob mob, float r = 5f) : base(mob)
    {
        range = r;
    }

    public override void Update()
    {
        if (mob.forwardObstacleIndicator.active && mob.forwardObstacleIndicator.activeCollider.gameObject.layer != LayerConst.GetTerrainLayer())
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
        else
        {
            status = Common.BehaviourTrees.Status.FAILURE;
        }
    }
}
