/*
 * Turns the mob toward a point one unit below the main camera every tick and always succeeds.
 */
using UnityEngine;

public class LookAtPlayerNode : Mobs.MobNode
{
    private Camera mainCamera;

    public LookAtPlayerNode(Mobs.Mob mob) : base(mob)
    {
    }

    public override void Update()
    {
        if (mainCamera == null)
        {
            // Camera.main is looked up once and cached for later ticks.
            mainCamera = Camera.main;
        }

        mob.LookAt(mainCamera.transform.position + Vector3.down);
        status = Common.BehaviourTrees.Status.SUCCESS;
    }
}
