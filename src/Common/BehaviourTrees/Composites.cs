// Composite nodes: a Sequence ticks its children in order until one does not succeed, a Selector
// ticks them in order until one does not fail; each takes the status of the child that stopped it.
namespace Common.BehaviourTrees
{
    public class Sequence : Node
    {
        private readonly Node[] children;

        public Sequence(params Node[] children)
        {
            this.children = children;
        }

        public override void Update()
        {
            foreach (Node child in children)
            {
                child.Update();
                if (child.status != Status.SUCCESS)
                {
                    status = child.status;
                    return;
                }
            }
            status = Status.SUCCESS;
        }
    }

    public class Selector : Node
    {
        private readonly Node[] children;

        public Selector(params Node[] children)
        {
            this.children = children;
        }

        public override void Update()
        {
            foreach (Node child in children)
            {
                child.Update();
                if (child.status != Status.FAILURE)
                {
                    status = child.status;
                    return;
                }
            }
            status = Status.FAILURE;
        }
    }
}
