// Stand-in for the Unity engine's player loop (an extra of the stand-in, see CONTRACT.md):
// Frame() runs one frame of 1/30 s; the host paces frames to real time, tests run them at once.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static MainThreadContext context = new MainThreadContext();

        /// <summary>True once EngineLoop.Quit (or Application.Quit) has run.</summary>
        public static bool QuitRequested { get; private set; }

        public static void Frame()
        {
            Install();
            Time.Advance();
            InputSystem.Keyboard.current.BeginFrame();
            InputSystem.Mouse.current.BeginFrame();
            SceneManagement.SceneManager.RunPending();
            context.Drain();
            Invokes.Run();
            Life.RunStarts();
            Life.RunPhase("FixedUpdate");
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

        public static void RunSeconds(float realSeconds) => RunFrames((int)Math.Round(realSeconds * Time.FramesPerSecond));

        /// <summary>Runs frames until the condition holds (checked before each frame); false if maxSeconds of frames pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            var frames = (int)Math.Round(maxSeconds * Time.FramesPerSecond);
            for (var i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Destroys every object and scene (without callbacks), clears time, input, PlayerPrefs' cache and loaded assets.</summary>
        public static void Reset()
        {
            Life.Reset();
            Coroutines.Reset();
            Invokes.Reset();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.ResetCache();
            Assets.Reset();
            Time.Reset();
            InputSystem.Keyboard.current.Clear();
            InputSystem.Mouse.current.Clear();
            EventSystems.EventSystem.current = null;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            QuitRequested = false;
            context = new MainThreadContext();
            Install();
        }

        /// <summary>Calls OnApplicationQuit on every component.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Life.Quit();
        }

        private static void Install()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Posts land in a queue that the next frame runs, on the thread that runs frames.</summary>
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
                var n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.callback(item.state); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            }
        }
    }
}
