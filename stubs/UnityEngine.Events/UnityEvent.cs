// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent lists of
// listeners. A listener added or removed while the event is invoked takes effect from the next Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Shared listener list of the UnityEvent classes.</summary>
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            if (call != null)
                listeners.Add(call);
        }

        protected void Remove(Delegate call)
        {
            listeners.RemoveAll(l => l.Equals(call));
        }

        protected Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (var l in Snapshot())
                ((UnityAction)l)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var l in Snapshot())
                ((UnityAction<T0>)l)(arg0);
        }
    }
}
