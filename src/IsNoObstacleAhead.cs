/*
 * Fails while the mob's forward obstacle indicator touches a collider outside the terrain layer,
 * and succeeds otherwise. Contact with terrain alone never blocks.
 */
using UnityEngine;

public class IsNoObstacleAhead : Mobs.MobNode
{
    private float range;

    public IsNoObstacleAhead(Mobs.Mob mob, float r = 5f) : base(mob)
    {
        range = r;
    }

    public override void Update()
    {
        if (mob.forwardObstacleIndicator.active && mob.forwardObstacleIndicator.activeCollider.gameObject.layer != LayerConst.GetTerrainLayer())
        {
            status = Common.BehaviourTrees.Status.FAILURE;
        }
        else
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
    }
}
