// The stack of states. Push freezes the top state and starts the new one over it, Pop finishes the
// top one and unfreezes the one below, Set finishes them all and starts one. The states are the
// components under this object, one per type; startState is set when the scene starts. A state's
// StartState may itself Push, Pop or Set before the call that started it returns.
using System;
using System.Collections.Generic;
using Common.Managers.States;

namespace Common.Managers
{
    public class StateMachineManager : Manager
    {
        public State startState;

        private readonly List<State> stack = new List<State>();

        public State currentState
        {
            get
            {
                return stack.Count > 0 ? stack[stack.Count - 1] : null;
            }
        }

        protected override void Start()
        {
            base.Start();
            if (startState != null && currentState == null)
            {
                SetState(startState, null);
            }
        }

        private void Update()
        {
            if (currentState != null)
            {
                currentState.UpdateState();
            }
        }

        public void PushState<T>(StartParameter startParameter = null) where T : State
        {
            if (currentState != null)
            {
                currentState.FreezeState();
            }
            stack.Add(GetStateInstance<T>());
            currentState.StartState(startParameter);
        }

        public void PopState()
        {
            if (stack.Count == 0)
            {
                return;
            }
            State top = currentState;
            stack.RemoveAt(stack.Count - 1);
            top.FinishState();
            if (currentState != null)
            {
                currentState.UnfreezeState();
            }
        }

        public void PopStatesUntil<T>() where T : State
        {
            while (currentState != null && !(currentState is T))
            {
                PopState();
            }
        }

        public void SetState<T>(StartParameter startParameter = null) where T : State
        {
            SetState(GetStateInstance<T>(), startParameter);
        }

        private void SetState(State state, StartParameter startParameter)
        {
            // Setting the state that is already alone on the stack keeps it and its view.
            if (stack.Count == 1 && currentState == state)
            {
                return;
            }
            while (stack.Count > 0)
            {
                State top = currentState;
                stack.RemoveAt(stack.Count - 1);
                top.FinishState();
            }
            // The finished states' timed work on the machine (a WaitState's timed pop) ends with them.
            StopAllCoroutines();
            stack.Add(state);
            state.StartState(startParameter);
        }

        public bool IsCurrentStateA<T>() where T : State
        {
            return currentState is T;
        }

        public bool ContainsState(Type type)
        {
            return Array.Exists(GetComponentsInChildren<State>(true), state => type.IsInstanceOfType(state));
        }

        public T GetStateInstance<T>() where T : State
        {
            return GetComponentInChildren<T>(true);
        }
    }
}
