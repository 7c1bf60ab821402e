// Stand-in for the Unity engine: GameObject (activation, components), Transform and
// RectTransform (hierarchy; a world position is the parents' positions added up).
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

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { go = this };
            components.Add(transform);
            sceneData = SceneManager.SceneForNewObjects;
            Life.Objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => !destroyed && activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value || destroyed) return;
            activeFlag = value;
            Life.SyncTree(this);
        }
        internal void SetActiveSilently(bool value) => activeFlag = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>Adds the RequireComponent types first; an abstract text type gives a TextMeshProUGUI.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            if (type == typeof(TMPro.TMP_Text)) type = typeof(TMPro.TextMeshProUGUI);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Life.Sync(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Descend(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

        private static IEnumerable<GameObject> Descend(GameObject g, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (var child in g.transform.children.ToArray())
                foreach (var d in Descend(child.gameObject, includeInactive)) yield return d;
        }

        /// <summary>The first active object of this name; "A/B" names B under A.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var g in Life.Objects.ToArray())
            {
                if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
                var t = g.transform;
                var ok = true;
                for (var i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok) return g;
            }
            return null;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root transform gives 0 here, while Unity gives its index among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            var scene = root.gameObject.sceneData;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else gameObject.sceneData = scene;
            // Only the position is kept here; with worldPositionStays Unity also adjusts local
            // rotation and scale to keep the world rotation and scale.
            if (worldPositionStays) position = world;
            Life.SyncTree(gameObject);
        }

        /// <summary>A child by name; "a/b" walks down.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 position
        {
            // Parents' positions are simply added, unlike Unity, where a parent's rotation and
            // scale also transform the child's local position.
            get => parentTransform == null ? localPos : parentTransform.position + localPos;
            set => localPos = parentTransform == null ? value : value - parentTransform.position;
        }
        public Vector3 localScale { get; set; } = Vector3.one;
    }

    /// <summary>Every object's transform; anchoredPosition is localPosition's x and y.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPos; set => localPos = new Vector3(value.x, value.y, localPos.z); }
    }
}
