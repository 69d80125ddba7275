// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime listeners, Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> m_Listeners;

        private protected List<Delegate> Listeners
        {
            get { return m_Listeners ??= new List<Delegate>(); }
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        // Listeners added or removed while invoking take effect from the next Invoke, as in Unity.
        private protected Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        /// <summary>
        /// Only listeners added through AddListener run here, whereas Unity's Invoke also runs the
        /// persistent calls set up in the Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
