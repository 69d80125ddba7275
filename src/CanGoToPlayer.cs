/*
 * Succeeds when a ray from the mob toward the player controller hits no non-trigger collider
 * within range, and fails when something blocks it.
 */
using UnityEngine;

public class CanGoToPlayer : Mobs.MobNode
{
    private float range;

    public CanGoToPlayer(Mobs.Mob mob, float r = 5f) : base(mob)
    {
        range = r;
    }

    public override void Update()
    {
        var player = WorldSupervisor.instance.playerController.transform;
        Ray ray = new Ray(mob.transform.position, player.position - mob.transform.position);
        RaycastHit hit;
        // Only the first range units are tested, so a farther player counts as reachable when that
        // stretch is clear.
        if (Physics.Raycast(ray, out hit, range, int.MaxValue, QueryTriggerInteraction.Ignore))
        {
            status = Common.BehaviourTrees.Status.FAILURE;
        }
        else
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
    }
}
