// Stand-in for the Unity engine: coroutines. One runs to its first yield at once; then, each frame
// after Update, it resumes when its yield is done: null (next frame), WaitForSeconds (scaled time),
// WaitForSecondsRealtime, WaitUntil, WaitForEndOfFrame (after LateUpdate), a nested IEnumerator
// (run in place), another Coroutine, an AsyncOperation. It stops when its object turns inactive.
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
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal double resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity derives WaitForSecondsRealtime and WaitUntil from CustomYieldInstruction, which is an
    /// IEnumerator; here they are plain YieldInstruction markers that only Ready recognizes by
    /// their type.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static bool inEndOfFrame;

        internal static void Reset() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in running) if (ReferenceEquals(c.owner, owner)) c.done = true;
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
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = top.Current;
                co.yieldFrame = Time.frameCount;
                co.yieldedAtEndOfFrame = inEndOfFrame;
                co.resumeAt = co.waitingFor is WaitForSeconds w ? Time.now + w.seconds
                    : co.waitingFor is WaitForSecondsRealtime r ? Time.unscaledNow + r.seconds : 0;
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (co.waitingFor is WaitForEndOfFrame) return inEndOfFrame && (!co.yieldedAtEndOfFrame || Time.frameCount > co.yieldFrame);
            if (inEndOfFrame || Time.frameCount <= co.yieldFrame) return false;
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.now + 1e-6 >= co.resumeAt;
                case WaitForSecondsRealtime _: return Time.unscaledNow + 1e-6 >= co.resumeAt;
                case WaitUntil u: return u.predicate();
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Run(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                try { if (Ready(co)) Step(co); }
                catch (Exception ex) { co.done = true; Debug.LogException(ex); }
            }
            running.RemoveAll(c => c.done);
            inEndOfFrame = false;
        }
    }
}
