// Stand-in for the Unity engine's player loop (extra). Frame() runs one frame of
// 1/30 s; what follows an `await` on the frame thread runs in the next frame.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static MainThreadContext context = new MainThreadContext();

        public static void Frame()
        {
            Install();
            Time.Advance();
            InputSystem.Keyboard.current.BeginFrame();
            InputSystem.Mouse.current.BeginFrame();
            SceneManagement.SceneManager.RunPending();
            context.Drain();
            Life.RunStarts();
            Life.RunPhase("Update");
            Coroutines.Run(false);
            Life.RunPhase("LateUpdate");
            Coroutines.Run(true);
            Life.RunDestroys();
        }

        public static void RunFrames(int n)
        {
            for (var i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds; false if maxSeconds of frames pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (var i = (int)Math.Round(maxSeconds * Time.FramesPerSecond); i > 0 && !condition(); i--) Frame();
            return condition();
        }

        /// <summary>Drops every object and scene (without callbacks), time, input, PlayerPrefs' cache and loaded assets.</summary>
        public static void Reset()
        {
            Life.Reset();
            Coroutines.Reset();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.ResetCache();
            Assets.Reset();
            Time.Reset();
            InputSystem.Keyboard.current.Clear();
            InputSystem.Mouse.current.Clear();
            context = new MainThreadContext();
            Install();
        }

        /// <summary>Calls OnApplicationQuit on every component.</summary>
        public static void Quit() => Life.Quit();

        private static void Install()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Current == this) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;

            public void Drain()
            {
                for (var n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
                {
                    try { item.callback(item.state); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
        }
    }
}
