/*
 * Picks a destination around a fixed point given at construction, in a random direction at a
 * random distance between the min and max. Always succeeds.
 */
using UnityEngine;

public class SetDestinationRandomNearObjectNode : Mobs.MobNode
{
    private float minDestinationDistance;
    private float maxDestinationDistance;

    private Vector3 target;

    public SetDestinationRandomNearObjectNode(Mobs.Mob mob, Vector3 target, float minDestinationDistance = 0f, float maxDestinationDistance = 20f) : base(mob)
    {
        this.minDestinationDistance = minDestinationDistance;
        this.maxDestinationDistance = maxDestinationDistance;
        this.target = target;
    }

    public override void Update()
    {
        var newDistance = Random.Range(minDestinationDistance, maxDestinationDistance);
        // The normalized random vector has a vertical part, so the point can lie above or below
        // target. The navigator's result is ignored.
        mob.navigator.SetDestination(target + Random.insideUnitSphere.normalized * newDistance);
        status = Common.BehaviourTrees.Status.SUCCESS;
    }
}
