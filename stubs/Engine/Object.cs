// Stand-in for the Unity engine: Object (a destroyed object equals null and tests false),
// Component, Behaviour, MonoBehaviour, ScriptableObject and Sprite (a blank named image).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override int GetHashCode() => base.GetHashCode();
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        /// <summary>Destroyed at the end of the frame, as in the engine.</summary>
        public static void Destroy(Object obj) { if (obj) Life.PendingDestroys.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this stub moves its whole root to the DontDestroyOnLoad scene,
            // whereas Unity keeps only root objects and warns when given a child.
            if (go != null) go.transform.root.gameObject.sceneData = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        /// <summary>The first component of that type on an active object.</summary>
        public static T FindObjectOfType<T>() => Life.Objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awakened, started, enabledCalled;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; Life.Sync(this); }
        }
        public bool isActiveAndEnabled => enabledFlag && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>Runs its Awake and OnEnable if it has them.</summary>
        internal static void Awaken(ScriptableObject so)
        {
            Life.Call(so, "Awake");
            Life.Call(so, "OnEnable");
        }
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// Unity's Sprite has no public constructor; this stub's constructor makes a blank sprite
        /// that only has a name.
        /// </summary>
        public Sprite(string name) { this.name = name; }
    }
}
