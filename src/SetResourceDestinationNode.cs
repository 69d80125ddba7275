/*
 * A node whose tick does nothing and leaves its status unchanged.
 */
using UnityEngine;

public class SetResourceDestinationNode : Mobs.MobNode
{
    public SetResourceDestinationNode(Mobs.Mob mob) : base(mob)
    {
    }

    public override void Update()
    {
    }
}
