// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are registered by name with a
// builder (SceneManager.Register, an extra); a load, like the engine's, happens at the start of the
// next frame: single mode unloads the open scenes (objects under DontDestroyOnLoad stay), then the
// builder runs; root objects created meanwhile belong to the new scene, and their Awake/OnEnable
// run once the builder is done.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
        internal bool loaded;
        internal int handle;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public int buildIndex => data?.buildIndex ?? -1;
        public int handle => data?.handle ?? 0;
        public string path => name;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return d == null ? new GameObject[0] : Life.Objects.Where(g => g.transform.parent == null && g.sceneData == d).ToArray();
        }
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> order = new List<string>();
        private static readonly List<SceneData> open = new List<SceneData>();
        private static readonly Queue<(AsyncOperation op, Action run)> pending = new Queue<(AsyncOperation, Action)>();
        private static SceneData active, building;
        private static int nextHandle;
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true, handle = -1 };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData SceneForNewObjects => building ?? active;

        public static int sceneCount => open.Count;
        public static int loadedSceneCount => open.Count(s => s.loaded);
        public static int sceneCountInBuildSettings => order.Count;

        /// <summary>Stand-in extra: the builder that creates a scene's objects when it loads.</summary>
        public static void Register(string name, Action build)
        {
            if (!builders.ContainsKey(name)) order.Add(name);
            builders[name] = build;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(NameAt(sceneBuildIndex), mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameAt(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Enqueue((op, () => Load(sceneName, mode)));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(open.Select(s => new Scene(s)).FirstOrDefault(s => s.buildIndex == sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options = UnloadSceneOptions.None)
        {
            if (!scene.IsValid() || !open.Contains(scene.data))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            pending.Enqueue((op, () => Unload(scene.data)));
            return op;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= open.Count) throw new ArgumentException("Invalid scene index " + index + " (" + open.Count + " scenes open)");
            return new Scene(open[index]);
        }
        public static Scene GetSceneByName(string name) => new Scene(open.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(open.FirstOrDefault(s => s.buildIndex == index));
        public static Scene GetActiveScene() => new Scene(active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.data == DontDestroyScene) return false;
            var old = active;
            active = scene.data;
            if (old != active) activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent == null && scene.IsValid()) go.sceneData = scene.data;
        }

        private static string NameAt(int index) => index >= 0 && index < order.Count ? order[index] : null;

        /// <summary>Runs the loads and unloads asked for since the last frame (EngineLoop.Frame calls it first).</summary>
        internal static void RunPending()
        {
            var n = pending.Count;
            while (n-- > 0 && pending.Count > 0)
            {
                var (op, run) = pending.Peek();
                if (!op.allowSceneActivation) break;
                pending.Dequeue();
                run();
                op.Complete();
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in open.ToArray()) Unload(s);
            var scene = new SceneData { name = name, buildIndex = order.IndexOf(name), handle = ++nextHandle };
            open.Add(scene);
            var oldActive = active;
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            var outer = building;
            building = scene;
            Life.Suspended++;
            try { builders[name](); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally
            {
                Life.Suspended--;
                building = outer;
            }
            scene.loaded = true;
            Time.LevelLoaded();
            if (Life.Suspended == 0) Life.SyncAll();
            if (oldActive != active) activeSceneChanged?.Invoke(new Scene(oldActive), new Scene(active));
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        private static void Unload(SceneData scene)
        {
            if (!open.Contains(scene)) return;
            foreach (var g in new Scene(scene).GetRootGameObjects()) Life.DestroyNow(g);
            open.Remove(scene);
            scene.loaded = false;
            if (active == scene)
            {
                active = open.FirstOrDefault();
                activeSceneChanged?.Invoke(new Scene(scene), new Scene(active));
            }
            sceneUnloaded?.Invoke(new Scene(scene));
        }

        internal static void Reset()
        {
            open.Clear();
            pending.Clear();
            active = building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : allowSceneActivation ? 0f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else completedHandlers += value; }
            remove => completedHandlers -= value;
        }
        internal void Complete()
        {
            isDone = true;
            completedHandlers?.Invoke(this);
        }
    }
}
