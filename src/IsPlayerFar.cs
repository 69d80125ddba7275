/*
 * Succeeds when the player graphic is at least range away (10 by default), and fails when closer.
 * A player exactly at range counts as far.
 */
using UnityEngine;

public class IsPlayerFar : Mobs.MobNode
{
    private float range;

    public IsPlayerFar(Mobs.Mob mob, float r = 10f) : base(mob)
    {
        range = r;
    }

    public override void Update()
    {
        Transform player = WorldSupervisor.instance.GetPlayerScript().playerGraphic.transform;
        float distance = Vector3.Distance(player.position, mob.transform.position);
        if (distance < range)
        {
            status = Common.BehaviourTrees.Status.FAILURE;
        }
        else
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
    }
}
