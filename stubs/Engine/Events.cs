// Stand-in for the Unity engine: UnityEngine.Events. Listeners run in the order added; a copied
// event (Instantiate) keeps its listeners, re-pointed at the copy where their target was copied.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        protected void Remove(Delegate d) { var i = calls.LastIndexOf(d); if (i >= 0) calls.RemoveAt(i); }

        internal UnityEventBase CopyWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(d => Repoint(d, remap)).ToList();
            return copy;
        }

        internal static Delegate Repoint(Delegate d, Func<object, object> remap) => Delegate.Combine(d.GetInvocationList().Select(p =>
            p.Target == null || ReferenceEquals(remap(p.Target), p.Target) ? p : Delegate.CreateDelegate(p.GetType(), remap(p.Target), p.Method)).ToArray());
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEvent, this stub offers no RemoveListener, and neither event type
        /// has RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }
}
