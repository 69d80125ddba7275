/*
 * Base for behaviour-tree nodes that act on the single mob given at construction.
 */
using Common.BehaviourTrees;

namespace Mobs
{
    public abstract class MobNode : Node
    {
        public MobNode(Mob mob)
        {
            this.mob = mob;
        }

        protected Mob mob { get; private set; }
    }
}
