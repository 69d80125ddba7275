// Stand-in for the Unity engine: coroutines and their yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal int m_WaitTick;
        internal float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Add(routine);
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_WaitTime;
        private float m_WaitUntilTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f)
                {
                    m_WaitUntilTime = Time.realtimeSinceStartup + m_WaitTime;
                }
                // Stops waiting once the real time is within 1e-5 s of the deadline, where Unity
                // waits until the deadline itself is reached; as in Unity, the deadline is cleared
                // when the wait ends, so the same instance can be yielded again.
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime - 1e-5f;
                if (!wait)
                {
                    m_WaitUntilTime = -1f;
                }
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;
        internal bool m_Done;
        internal float m_Progress;

        public bool isDone
        {
            get { return m_Done; }
        }

        public float progress
        {
            get { return m_Done ? 1f : m_Progress; }
        }

        /// <summary>
        /// This flag is only stored: Complete never reads it, so it does not hold an operation
        /// back. In Unity, false keeps a scene load at progress 0.9, with isDone false, until it is
        /// set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_Done)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove
            {
                m_Completed -= value;
            }
        }

        internal void Complete()
        {
            m_Done = true;
            m_Progress = 1f;
            try
            {
                m_Completed?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    internal enum CoroutinePhase
    {
        FixedUpdate,
        Update,
        EndOfFrame
    }

    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static int s_Tick;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running)
            {
                if (co.m_Owner == owner && (routine == null || co.m_Routine == routine))
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void Reset()
        {
            s_Running.Clear();
        }

        internal static void Run(CoroutinePhase phase)
        {
            int tick = ++s_Tick;
            s_Running.RemoveAll(c => c.m_Done);
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done || co.m_WaitTick >= tick)
                {
                    continue;
                }
                if (!co.m_Owner || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (Ready(co, phase))
                {
                    Step(co);
                }
            }
        }

        private static bool Ready(Coroutine co, CoroutinePhase phase)
        {
            object wait = co.m_Wait;
            if (wait is WaitForEndOfFrame)
            {
                return phase == CoroutinePhase.EndOfFrame;
            }
            if (wait is WaitForFixedUpdate)
            {
                return phase == CoroutinePhase.FixedUpdate;
            }
            if (phase != CoroutinePhase.Update)
            {
                return false;
            }
            if (wait is AsyncOperation operation)
            {
                return operation.isDone;
            }
            if (wait is Coroutine other)
            {
                return other.m_Done;
            }
            if (co.m_WaitFrame >= Time.s_FrameCount)
            {
                return false;
            }
            return !(wait is WaitForSeconds) || Time.time >= co.m_WaitUntil;
        }

        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.m_Stack.Add(nested);
                    continue;
                }
                if (current is Coroutine other && other.m_Done)
                {
                    continue;
                }
                co.m_Wait = current;
                co.m_WaitFrame = Time.s_FrameCount;
                co.m_WaitTick = s_Tick;
                if (current is WaitForSeconds seconds)
                {
                    co.m_WaitUntil = Time.time + seconds.m_Seconds;
                }
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            foreach (Coroutine waiter in s_Running.ToArray())
            {
                if (waiter.m_Wait == co && !waiter.m_Done && waiter.m_Owner && waiter.m_Owner.m_GameObject.activeInHierarchy)
                {
                    waiter.m_Wait = null;
                    Step(waiter);
                }
            }
        }
    }
}
