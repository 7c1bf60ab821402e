// Stand-in for the Unity engine: GameObject (name, activation, components, scene membership).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        private bool activeFlag = true;
        private readonly Transform transformComponent;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new RectTransform { go = this };
            components.Add(transformComponent);
            sceneData = SceneManager.SceneForNewObjects;
            Life.Register(this);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool CompareTag(string t) => tag == t;
        public Scene scene => new Scene(transformComponent.root.gameObject.sceneData);

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => !destroyed && activeFlag && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (activeFlag == value || destroyed) return;
            activeFlag = value;
            Life.SyncTree(this);
        }
        internal void SetActiveSilently(bool value) => activeFlag = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transformComponent;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(Life.Concrete(need));
            var c = (Component)Activator.CreateInstance(Life.Concrete(type), true);
            c.go = this;
            components.Add(c);
            Life.Sync(c);
            return c;
        }
        internal void AttachSilently(Component c) { c.go = this; components.Add(c); }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
            Descend(this, includeInactive).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Descend(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transformComponent; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.components.OfType<T>());
            return found.ToArray();
        }

        private static IEnumerable<GameObject> Descend(GameObject g, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (var child in g.transformComponent.children.ToArray())
                foreach (var d in Descend(child.gameObject, includeInactive)) yield return d;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToArray())
            {
                var m = c.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (m != null) Life.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (var g in Descend(this, false).ToArray()) g.SendMessage(methodName, value);
        }

        /// <summary>The first active object of this name; a path "A/B" names an object under A.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var g in Life.Objects)
            {
                if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
                var t = g.transformComponent;
                var ok = true;
                for (var i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => Life.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Life.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
