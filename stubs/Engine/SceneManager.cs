// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are registered by name with a
// builder (SceneManager.Register, an extra). As in the engine, a load or unload happens at the
// start of the next frame: single mode unloads the open scenes (objects under DontDestroyOnLoad
// stay), then the builder runs; root objects created meanwhile belong to the new scene, and their
// Awake/OnEnable run once the builder is done.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return Life.Objects.Where(g => g.transform.parent == null && g.sceneData == d && d != null).ToArray();
        }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> open = new List<SceneData>();
        private static readonly Queue<(AsyncOperation op, Action run)> pending = new Queue<(AsyncOperation, Action)>();
        private static SceneData active, building;
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };

        internal static SceneData SceneForNewObjects => building ?? active;

        public static int sceneCount => open.Count;

        /// <summary>Stand-in extra: the builder that creates a scene's objects when it loads.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return Enqueue(() => Load(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = open.FirstOrDefault(s => s.name == sceneName);
            // This stub lets the last open scene be unloaded, which leaves no active scene; Unity
            // refuses to unload the last loaded scene.
            if (scene != null) return Enqueue(() => Unload(scene));
            Debug.LogError("Scene to unload is invalid");
            return null;
        }

        public static Scene GetSceneAt(int index) => new Scene(open[index]);
        public static Scene GetSceneByName(string name) => new Scene(open.FirstOrDefault(s => s.name == name));

        private static AsyncOperation Enqueue(Action run)
        {
            var op = new AsyncOperation();
            pending.Enqueue((op, run));
            return op;
        }

        internal static void RunPending()
        {
            for (var n = pending.Count; n > 0; n--)
            {
                var (op, run) = pending.Dequeue();
                run();
                op.isDone = true;
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (var s in open.ToArray()) Unload(s);
            var scene = new SceneData { name = name };
            open.Add(scene);
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            building = scene;
            Life.Suspended++;
            try { builders[name](); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { Life.Suspended--; building = null; }
            scene.loaded = true;
            Life.SyncAll();
        }

        private static void Unload(SceneData scene)
        {
            if (!open.Remove(scene)) return;
            foreach (var g in new Scene(scene).GetRootGameObjects()) Life.DestroyNow(g);
            scene.loaded = false;
            if (active == scene) active = open.FirstOrDefault();
        }

        internal static void Reset()
        {
            open.Clear();
            pending.Clear();
            active = building = null;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
