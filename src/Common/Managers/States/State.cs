// A state of the StateMachineManager: a component, one instance per type, started, updated while on
// top, frozen under a pushed state and finished when popped or replaced.
using UnityEngine;

namespace Common.Managers.States
{
    public class StartParameter
    {
    }

    public class State : MonoBehaviour
    {
        public virtual void StartState(StartParameter startParameter)
        {
        }

        public virtual void UpdateState()
        {
        }

        public virtual void FinishState()
        {
        }

        public virtual void FreezeState()
        {
        }

        public virtual void UnfreezeState()
        {
        }
    }
}
