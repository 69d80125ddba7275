/*
 * Steers the mob around obstacles. It casts two diagonal rays ahead, then sets a navigator
 * destination one range ahead of the mob, turned a little away from the side whose ray hit closer.
 * The status follows whether the navigator accepted that destination.
 */
using UnityEngine;

public class AvoidObstacle : Mobs.MobNode
{
    private float range;

    public AvoidObstacle(Mobs.Mob mob, float r = 8f) : base(mob)
    {
        range = r;
    }

    public override void Update()
    {
        // Both rays start half a unit above the mob's ground position and point forward, tilted
        // left or right by 0.6 of the right vector.
        Ray left = new Ray(mob.groundPosition + Vector3.up * 0.5f, mob.transform.forward - mob.transform.right * 0.6f);
        Ray right = new Ray(mob.groundPosition + Vector3.up * 0.5f, mob.transform.forward + mob.transform.right * 0.6f);

        float leftValue = DoRaycast(left);
        float rightValue = DoRaycast(right);

        float dir = 0;
        if (leftValue > rightValue)
        {
            // With range 8 and a right hit at 3, t = 3 / 6 = 0.5, so dir = -30. Lerp clamps t, so
            // a hit 6 or more away gives 0.
            dir = Mathf.Lerp(-60f, 0f, rightValue / (range - 2f));
        }
        else
        {
            dir = Mathf.Lerp(60f, 0f, leftValue / (range - 2f));
        }

        // The turn is dir times Time.deltaTime, so only a fraction of a degree per frame.
        if (mob.GetComponent<Mobs.MobNavigator>().SetDestination(mob.transform.position + Quaternion.Euler(0f, dir * Time.deltaTime, 0f) * (mob.transform.forward * range)))
        {
            status = Common.BehaviourTrees.Status.SUCCESS;
        }
        else
        {
            status = Common.BehaviourTrees.Status.FAILURE;
        } 
    }

    private float DoRaycast(Ray ray)
    {
        if (Physics.Raycast(ray, out RaycastHit hit, range, int.MaxValue, QueryTriggerInteraction.Ignore))
        {
            return hit.distance;
        }
        // A miss reports the full range, meaning nothing was found within it.
        return range;
    }
}
