// A behaviour-tree node: each Update ticks it once and leaves the outcome in status. A new node
// starts at SUCCESS, so nodes that wait for a FAILURE status to be running (WaitNode) start fresh.
namespace Common.BehaviourTrees
{
    public enum Status
    {
        SUCCESS,
        FAILURE,
        RUNNING
    }

    public abstract class Node
    {
        public Status status { get; set; }

        public virtual void Update()
        {
        }
    }
}
