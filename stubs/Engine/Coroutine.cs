// Stand-in for the Unity engine: coroutines and their yield instructions.
// A coroutine runs to its first yield at once; then each frame after Update it resumes when its
// yield is satisfied: null (next frame), WaitForSeconds (scaled time), WaitForSecondsRealtime,
// WaitUntil/WaitWhile, WaitForEndOfFrame, a nested IEnumerator (run in place), another Coroutine,
// an AsyncOperation. Coroutines stop when their object is deactivated or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal double resumeAt;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartupAsDouble + waitTime;
                if (Time.realtimeSinceStartupAsDouble + 1e-6 < until) return true;
                until = -1;
                return false;
            }
        }
        public override void Reset() => until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();
        internal static bool InEndOfFrame;

        internal static void Reset() { foreach (var c in running) c.done = true; running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co) { if (co != null) co.done = true; }
        internal static void Stop(MonoBehaviour owner, IEnumerator routine) { foreach (var c in running) if (c.owner == (object)owner && c.routine == routine) c.done = true; }
        internal static void Stop(MonoBehaviour owner, string name) { foreach (var c in running) if (c.owner == (object)owner && c.methodName == name) c.done = true; }
        internal static void StopAll(MonoBehaviour owner)
        {
            if (running.Count == 0) return;
            foreach (var c in running) if (c.owner == (object)owner) c.done = true;
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { co.done = true; Debug.LogException(ex); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitingFor = y;
                co.yieldFrame = Time.frameCount;
                co.yieldedAtEndOfFrame = InEndOfFrame;
                if (y is WaitForSeconds w) co.resumeAt = Time.timeAsDouble + w.seconds;
                else if (y is WaitForSecondsRealtime r) co.resumeAt = Time.realtimeSinceStartupAsDouble + r.waitTime;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            var y = co.waitingFor;
            if (y is WaitForEndOfFrame)
                return endOfFrame && (!co.yieldedAtEndOfFrame || Time.frameCount > co.yieldFrame);
            if (endOfFrame || Time.frameCount <= co.yieldFrame) return false;
            switch (y)
            {
                case WaitForSeconds _: return Time.timeAsDouble + 1e-6 >= co.resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartupAsDouble + 1e-6 >= co.resumeAt;
                case CustomYieldInstruction c:
                    try { return !c.keepWaiting; }
                    catch (Exception ex) { co.done = true; Debug.LogException(ex); return false; }
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Run(bool endOfFrame)
        {
            InEndOfFrame = endOfFrame;
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            running.RemoveAll(c => c.done);
            InEndOfFrame = false;
        }
    }

    /// <summary>MonoBehaviour.Invoke and InvokeRepeating, on scaled time.</summary>
    internal static class Invokes
    {
        private class Entry { public MonoBehaviour owner; public string method; public double at; public float repeat; public bool cancelled; }
        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Reset() => entries.Clear();
        internal static void Add(MonoBehaviour owner, string method, float time, float repeat) =>
            entries.Add(new Entry { owner = owner, method = method, at = Time.timeAsDouble + time, repeat = repeat });
        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in entries) if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
            entries.RemoveAll(e => e.cancelled);
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) => entries.Any(e => e.owner == (object)owner && !e.cancelled && (method == null || e.method == method));

        internal static void Run()
        {
            foreach (var e in entries.ToArray())
            {
                if (e.cancelled || e.owner.destroyed) { e.cancelled = true; continue; }
                if (Time.timeAsDouble + 1e-6 < e.at) continue;
                if (e.repeat > 0) e.at += e.repeat; else e.cancelled = true;
                var m = e.owner.GetType().GetMethod(e.method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Life.Call(e.owner, m, null);
            }
            entries.RemoveAll(e => e.cancelled);
        }
    }
}
