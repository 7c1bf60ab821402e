// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent and UnityAction).
// Listeners are called in the order added; a copied event (Instantiate) keeps its listeners,
// re-pointed at the copy where a listener's target lies inside the copied object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() => calls.Clear();
        public int GetPersistentEventCount() => 0;
        /// <summary>Stand-in extra: how many listeners are added.</summary>
        public int listenerCount => calls.Count;
        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        protected void Remove(Delegate d) { var i = calls.LastIndexOf(d); if (i >= 0) calls.RemoveAt(i); }
        protected IEnumerable<T> Snapshot<T>() where T : Delegate => calls.Cast<T>().ToArray();

        internal UnityEventBase CopyWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(d => Repoint(d, remap)).ToList();
            return copy;
        }

        internal static Delegate Repoint(Delegate d, Func<object, object> remap)
        {
            if (d == null) return null;
            var parts = d.GetInvocationList().Select(p =>
            {
                if (p.Target == null || p.Method.IsStatic) return p;
                var target = remap(p.Target);
                return ReferenceEquals(target, p.Target) ? p : Delegate.CreateDelegate(p.GetType(), target, p.Method);
            }).ToArray();
            return Delegate.Combine(parts);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var c in Snapshot<UnityAction>()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var c in Snapshot<UnityAction<T0>>()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Snapshot<UnityAction<T0, T1>>()) c(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var c in Snapshot<UnityAction<T0, T1, T2>>()) c(arg0, arg1, arg2); }
    }
}
