/*
 * Succeeds when the player graphic is strictly closer than range (20 by default), otherwise fails.
 * Each outcome is written to the error log every tick.
 */
using UnityEngine;

public class IsPlayerClose : Mobs.MobNode
{
    private float range;

    public IsPlayerClose(Mobs.Mob mob, float r = 20f) : base(mob)
    {
        range = r;
    }

    public override void Update()
    {
        Transform player = WorldSupervisor.instance.GetPlayerScript().playerGraphic.transform;
        float distance = Vector3.Distance(player.position, mob.transform.position);
        // A player exactly range away counts as far.
        if (distance < range)
        {
            Debug.LogError("Player close");
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
        else
        {
            Debug.LogError("Player far away");
            status = Common.BehaviourTrees.Status.FAILURE;
        }
    }
}
