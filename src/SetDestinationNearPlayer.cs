/*
 * Sends the mob's navigator to the player graphic's position shifted by distanceFromPlayer on
 * every axis. The status follows whether the navigator accepted that point.
 */
using UnityEngine;

public class SetDestinationNearPlayer : Mobs.MobNode
{
    private Camera mainCamera;
    private float distanceFromPlayer;

    public SetDestinationNearPlayer(Mobs.Mob mob, float distanceFromPlayer = 0f) : base(mob)
    {
        this.distanceFromPlayer = distanceFromPlayer;
    }

    public override void Update()
    {
        Debug.LogError("Setting destination near player");

        var playerPos = WorldSupervisor.instance.GetPlayerScript().playerGraphic.transform.position;

        // With distance 2 the target is 2 units further along x, y and z, about 3.46 units from
        // the player. The default 0 targets the player itself.
        if(mob.navigator.SetDestination(playerPos + (Vector3.one * distanceFromPlayer)))
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
        else
        {
            status = Common.BehaviourTrees.Status.FAILURE;
        }
    }
}
