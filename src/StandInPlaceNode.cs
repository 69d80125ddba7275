/*
 * Stops the mob by disabling its navigator and forcing its movement to end, then succeeds on the
 * same tick.
 */
using UnityEngine;

public class StandInPlaceNode : Mobs.MobNode
{
    private const float MAX_DESTINATION_DISTANCE = 10f;

    public StandInPlaceNode(Mobs.Mob mob) : base(mob)
    {
    }

    public override void Update()
    {
        mob.navigator.enabled = false;
        mob.navigator.ForceEndMovement();
        status = Common.BehaviourTrees.Status.SUCCESS;
    }
}
