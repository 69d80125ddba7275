/*
 * Picks a destination around the mob's current position, in a random direction at a distance
 * between min and max (0 to 10 by default). Reports whether the navigator accepted it.
 */
using UnityEngine;

public class SetDestinationRandomNode : Mobs.MobNode
{
    private float minDestinationDistance;
    private float maxDestinationDistance;

    public SetDestinationRandomNode(Mobs.Mob mob, float minDestinationDistance = 0f, float maxDestinationDistance = 10f) : base(mob)
    {
        this.minDestinationDistance = minDestinationDistance;
        this.maxDestinationDistance = maxDestinationDistance;
    }

    public override void Update()
    {
        var newDistance = Random.Range(minDestinationDistance, maxDestinationDistance);
        // The direction is three-dimensional, so the raw point may sit above or below the ground.
        // Whether it is usable is left to the navigator.
        bool accepted = mob.navigator.SetDestination(mob.transform.position + Random.insideUnitSphere.normalized * newDistance);
        if(accepted)
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
        else
        {
            status = Common.BehaviourTrees.Status.FAILURE;
        }

       
    }
}
