// Stand-in for Unity's coroutines and yield instructions (Unity engine): Coroutine, WaitForSeconds, WaitUntil, AsyncOperation and the scheduler that resumes them on simulated frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A yield instruction that is an enumerator: the coroutine waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup + 1e-5f < m_Until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    /// <summary>
    /// An operation that finishes later; a coroutine that yields it resumes once isDone. Subclasses
    /// either override isDone or call SetDone() when finished (which raises completed).
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_Done;
        private Action<AsyncOperation> m_Completed;

        public virtual bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress here is only 0 before the operation is done and 1 after it, unlike Unity, which
        /// reports values in between while the operation runs.
        /// </summary>
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised when done (at once for a handler added after the end).</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_Done) value?.Invoke(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        protected void SetDone()
        {
            if (m_Done) return;
            m_Done = true;
            var c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }
    }

    /// <summary>A running coroutine, returned by StartCoroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Scheduler.Wait m_Wait;
        internal int m_SetFrame;
        internal float m_Until;
        internal object m_WaitObject;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    /// <summary>Runs coroutines and Invoke calls on the simulated frames.</summary>
    internal static class Scheduler
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Custom, Async, Child }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
            public bool Cancelled;
        }

        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void Clear()
        {
            foreach (var c in s_Running) c.m_Done = true;
            s_Running.Clear();
            s_Invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Running.Add(co);
            Step(co);
            return co;
        }

        private static bool OwnerAlive(Coroutine co)
        {
            var o = co.m_Owner;
            return !Object.IsNull(o) && o.m_GameObject != null && o.m_GameObject.activeInHierarchy;
        }

        /// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_Done) return;
                if (!OwnerAlive(co)) { Finish(co, false); return; }
                bool moved;
                try
                {
                    moved = co.m_Routine.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    moved = false;
                }
                if (co.m_Done) return;
                if (!moved) { Finish(co, true); return; }
                if (!SetWait(co, co.m_Routine.Current)) return;
            }
        }

        /// <summary>Records what the coroutine waits for; returns true to continue at once.</summary>
        private static bool SetWait(Coroutine co, object y)
        {
            co.m_SetFrame = Engine.FrameCount;
            co.m_WaitObject = y;
            switch (y)
            {
                case null:
                    co.m_Wait = Wait.NextFrame;
                    return false;
                case WaitForSeconds w:
                    co.m_Wait = Wait.Seconds;
                    co.m_Until = Time.time + w.m_Seconds;
                    return false;
                case WaitForEndOfFrame _:
                    co.m_Wait = Wait.EndOfFrame;
                    return false;
                case Coroutine child:
                    if (child.m_Done) { co.m_Wait = Wait.NextFrame; return false; }
                    co.m_Wait = Wait.Child;
                    child.m_Waiters.Add(co);
                    return false;
                case CustomYieldInstruction custom:
                    bool keep;
                    try { keep = custom.keepWaiting; }
                    catch (Exception ex) { Debug.LogException(ex); Finish(co, true); return false; }
                    if (!keep) return true;
                    co.m_Wait = Wait.Custom;
                    return false;
                case AsyncOperation _:
                    co.m_Wait = Wait.Async;
                    return false;
                case IEnumerator nested:
                    var sub = new Coroutine { m_Owner = co.m_Owner, m_Routine = nested };
                    s_Running.Add(sub);
                    co.m_Wait = Wait.Child;
                    co.m_WaitObject = sub;
                    sub.m_Waiters.Add(co);
                    Step(sub);
                    return false;
                // WaitForFixedUpdate has no case of its own and lands here, so it resumes in the
                // next frame's coroutine phase, unlike Unity, which resumes it after the next
                // physics step.
                default:
                    co.m_Wait = Wait.NextFrame;
                    return false;
            }
        }

        private static void Finish(Coroutine co, bool resumeWaiters)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            s_Running.Remove(co);
            var waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (var w in waiters)
            {
                if (w.m_Done || w.m_Wait != Wait.Child || !ReferenceEquals(w.m_WaitObject, co)) continue;
                Step(w);
            }
        }

        /// <summary>The coroutine phase of a frame, after Update.</summary>
        internal static void RunFramePhase()
        {
            foreach (var co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                if (!OwnerAlive(co)) { Finish(co, false); continue; }
                if (co.m_Wait == Wait.EndOfFrame || co.m_Wait == Wait.Child) continue;
                if (co.m_SetFrame >= Engine.FrameCount) continue;
                bool ready;
                switch (co.m_Wait)
                {
                    case Wait.Seconds:
                        ready = Time.time + 1e-5f >= co.m_Until;
                        break;
                    case Wait.Custom:
                        try { ready = !((CustomYieldInstruction)co.m_WaitObject).keepWaiting; }
                        catch (Exception ex) { Debug.LogException(ex); Finish(co, true); continue; }
                        break;
                    case Wait.Async:
                        try { ready = ((AsyncOperation)co.m_WaitObject).isDone; }
                        catch (Exception ex) { Debug.LogException(ex); Finish(co, true); continue; }
                        break;
                    default:
                        ready = true;
                        break;
                }
                if (ready) Step(co);
            }
        }

        internal static void RunEndOfFramePhase()
        {
            foreach (var co in s_Running.ToArray())
            {
                if (co.m_Done || co.m_Wait != Wait.EndOfFrame) continue;
                if (co.m_SetFrame > Engine.FrameCount) continue;
                Step(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null || !ReferenceEquals(routine.m_Owner, owner)) return;
            Finish(routine, false);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_Running.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && ReferenceEquals(co.m_Routine, routine)) Finish(co, false);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in s_Running.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName) Finish(co, false);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_Running.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co, false);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var e in s_Invokes)
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) e.Cancelled = true;
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (var e in s_Invokes)
                if (!e.Cancelled && ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) return true;
            return false;
        }

        internal static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.Cancelled) continue;
                if (Object.IsNull(e.Owner)) { e.Cancelled = true; continue; }
                if (Time.time + 1e-5f < e.At) continue;
                if (e.Repeat > 0f) e.At += e.Repeat;
                else e.Cancelled = true;
                if (e.Owner.isActiveAndEnabled || e.Repeat <= 0f) Lifecycle.InvokeByName(e.Owner, e.Method, null);
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }
    }
}
