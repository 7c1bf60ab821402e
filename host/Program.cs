using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using jalnenia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: `dotnet run --project host -- &lt;Scene&gt;` loads the Initialization scene, then the
    /// scene additively, and runs frames paced to real time while it reads typed commands from
    /// standard input, one a line (see HostCommands).
    /// </summary>
    public static class Program
    {
        public const int FramesPerSecond = 30;

        private static readonly Stopwatch clock = new Stopwatch();
        private static long framesRun;

        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : SceneName.Title.ToString();
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
            {
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(home, ".jalnenia"));
            }

            HostCommands.Paced = true;
            EngineLoop.Reset();
            Scenes.RegisterAll();
            if (!Open(scene))
            {
                Console.WriteLine("No scene named " + scene + ". Scenes: " + string.Join(", ", Scenes.Names));
                return 1;
            }
            Console.WriteLine("Scene " + scene + " open. Commands: " + HostCommands.Help);

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            while (!HostCommands.QuitRequested)
            {
                if (lines.TryTake(out string line))
                {
                    string output = HostCommands.Run(line);
                    if (!string.IsNullOrEmpty(output))
                        Console.WriteLine(output);
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
                else
                {
                    Frame();
                }
            }
            return 0;
        }

        /// <summary>
        /// Forgets the career in memory, loads the Initialization scene, then the scene additively,
        /// and runs frames until the scene has started and its career data is loaded. False for a
        /// scene nobody registered.
        /// </summary>
        public static bool Open(string scene)
        {
            if (!Scenes.Names.Contains(scene))
                return false;

            // Each start begins with no career in memory: the scene's GameDataDebugger loads the save.
            DataManager.CloseGame();
            GameData before = GameData.Current;
            SceneManager.LoadScene(SceneName.Initialization.ToString());
            if (scene != SceneName.Initialization.ToString())
                SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            WaitLoaded(scene, before);
            return true;
        }

        /// <summary>
        /// Runs frames until the scene is loaded and, where a GameDataDebugger loads the career, until
        /// it has put a career other than before in place; then half a second more for the scene's
        /// Start and delayed selections.
        /// </summary>
        public static void WaitLoaded(string scene, GameData before)
        {
            EngineLoop.RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded, 5f);
            EngineLoop.RunUntil(() => (GameData.Current != null && GameData.Current != before) || UnityEngine.Object.FindObjectOfType<GameDataDebugger>() == null, 10f);
            RunFrames(FramesPerSecond / 2);
        }

        /// <summary>
        /// Runs n frames, paced to real time in the host and as fast as they go in tests.
        /// </summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                Frame();
        }

        private static void Frame()
        {
            EngineLoop.Frame();
            if (!HostCommands.Paced)
                return;

            if (!clock.IsRunning)
                clock.Start();
            framesRun++;
            long due = framesRun * 1000 / FramesPerSecond;
            long ahead = due - clock.ElapsedMilliseconds;
            if (ahead > 0)
                Thread.Sleep((int)ahead);
            else if (ahead < -1000)
                framesRun = clock.ElapsedMilliseconds * FramesPerSecond / 1000;
        }
    }
}
