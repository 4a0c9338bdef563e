// Stands in for UnityEngine's yield instructions, Coroutine and AsyncOperation; the Engine steps coroutines each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>Waits seconds of game (scaled) time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>An enumerator that yields null while keepWaiting, so a coroutine waits on it like on a nested routine.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    /// <summary>Waits seconds of unscaled time (Time.realtimeSinceStartup, simulated), counted from its first check.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup + 1e-6f < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators (a yielded IEnumerator, CustomYieldInstruction
    /// included, runs nested at once). null or an unknown value waits one frame; WaitForSeconds game
    /// time; AsyncOperation until isDone; a Coroutine until it ends; WaitForEndOfFrame the frame's end;
    /// WaitForFixedUpdate the next fixed step. An exception is logged and ends the coroutine.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, Fixed, EndOfFrame, Async, Other }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;   // set only when started by name
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Wait m_Wait;
        double m_Until;
        int m_Frame, m_FixedStep;
        AsyncOperation m_Op;
        Coroutine m_Other;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        /// <summary>phase: 0 after a fixed step, 1 after Update, 2 at the frame's end.</summary>
        internal bool Ready(int phase)
        {
            switch (m_Wait)
            {
                case Wait.Fixed: return phase == 0 && Time.s_FixedCount > m_FixedStep;
                case Wait.EndOfFrame: return phase == 2;
                case Wait.Other: return phase == 1 && m_Other.m_Done;
                case Wait.Seconds: return phase == 1 && Time.frameCount > m_Frame && Time.s_Time + 1e-6 >= m_Until;
                case Wait.Async: return phase == 1 && Time.frameCount > m_Frame && m_Op.isDone;
                default: return phase == 1 && Time.frameCount > m_Frame;
            }
        }

        /// <summary>Runs the coroutine to its next wait (or its end).</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) Stop();
                    continue;
                }
                object y = top.Current;
                m_Frame = Time.frameCount;
                m_FixedStep = Time.s_FixedCount;
                switch (y)
                {
                    case WaitForSeconds w:
                        m_Wait = Wait.Seconds;
                        m_Until = Time.time + (double)w.m_Seconds;
                        return;
                    case WaitForFixedUpdate _:
                        m_Wait = Wait.Fixed;
                        return;
                    case WaitForEndOfFrame _:
                        m_Wait = Wait.EndOfFrame;
                        return;
                    case AsyncOperation op:
                        m_Wait = Wait.Async;
                        m_Op = op;
                        return;
                    case Coroutine other:
                        if (other.m_Done || other == this) continue;
                        m_Wait = Wait.Other;
                        m_Other = other;
                        return;
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    default:
                        m_Wait = Wait.Frame;
                        return;
                }
            }
        }
    }

    /// <summary>
    /// An asynchronous operation. Its maker (scene load, web request, bundle load) reports progress with
    /// SetProgress and the end with SetDone, or overrides isDone/progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        float m_Progress;
        Action<AsyncOperation> m_Completed;

        public virtual bool isDone => m_Done;

        public virtual float progress => m_Done ? 1f : m_Progress;

        public virtual bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        /// <summary>Raised when done; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        protected internal void SetProgress(float value) { m_Progress = value; }

        protected internal void SetDone()
        {
            if (m_Done) return;
            m_Done = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }
    }
}
