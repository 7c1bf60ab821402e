// Stand-in for the Unity engine: the object registry and the component lifecycle
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit).
// Lifecycle methods are found by name on the most-derived class, whatever their access.
// While a scene is being built, Awake/OnEnable wait until the build ends (as a scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Life
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static int Suspended;
        private static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject g) => Objects.Add(g);

        internal static void Reset()
        {
            foreach (var g in Objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            Objects.Clear();
            pendingDestroys.Clear();
            Suspended = 0;
        }

        internal static MethodInfo Find(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null) break;
                }
                methods[(type, name)] = m;
                return m;
            }
        }

        internal static void Call(Object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m != null) Call(target, m, null);
        }

        internal static void Call(Object target, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        /// <summary>The type AddComponent makes for an abstract component type.</summary>
        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (typeof(TMPro.TMP_Text).IsAssignableFrom(t)) return typeof(TMPro.TextMeshProUGUI);
            if (typeof(UI.Graphic).IsAssignableFrom(t)) return typeof(UI.Image);
            return t;
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable in line with its object's activation.</summary>
        internal static void Sync(Component c)
        {
            if (Suspended > 0 || c.destroyed || c.go == null) return;
            if (c.go.activeInHierarchy)
            {
                if (!c.awakened)
                {
                    c.awakened = true;
                    Call(c, "Awake");
                }
                if (c is Behaviour b && b.enabled && !c.enabledCalled && !c.destroyed && c.go.activeInHierarchy)
                {
                    c.enabledCalled = true;
                    Call(c, "OnEnable");
                }
            }
            if (c.enabledCalled && !(c is Behaviour bb && bb.isActiveAndEnabled))
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
            if (c is MonoBehaviour mono && !c.go.activeInHierarchy) Coroutines.StopAll(mono);
        }

        internal static void SyncTree(GameObject g)
        {
            if (Suspended > 0 || g.destroyed) return;
            foreach (var c in g.components.ToArray()) Sync(c);
            foreach (var child in g.transform.children.ToArray()) SyncTree(child.gameObject);
        }

        internal static void SyncAll()
        {
            foreach (var g in Objects.ToArray()) if (g.transform.parent == null) SyncTree(g);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in Objects.ToArray()) foreach (var c in g.components) if (c is MonoBehaviour m) list.Add(m);
            return list;
        }

        internal static void RunStarts()
        {
            foreach (var m in Behaviours())
                if (!m.started && m.awakened && !m.destroyed && m.isActiveAndEnabled) { m.started = true; Call(m, "Start"); }
        }

        internal static void RunPhase(string name)
        {
            foreach (var m in Behaviours())
                if (m.started && !m.destroyed && m.isActiveAndEnabled) { var mi = Find(m.GetType(), name); if (mi != null) Call(m, mi, null); }
        }

        internal static void Quit()
        {
            foreach (var m in Behaviours()) if (m.awakened && !m.destroyed) Call(m, "OnApplicationQuit");
        }

        internal static IEnumerable<T> FindAll<T>(bool includeInactive) => FindAll(typeof(T), includeInactive).OfType<T>();
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var g in Objects.ToArray())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, Time.timeAsDouble + delay));
        }

        internal static void RunDestroys()
        {
            var due = pendingDestroys.Where(p => p.at <= Time.timeAsDouble + 1e-6).ToList();
            pendingDestroys.RemoveAll(p => p.at <= Time.timeAsDouble + 1e-6);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                    g.transform.parentTransform?.children.Remove(g.transform);
                    g.transform.destroyed = true;
                    g.destroyed = true;
                    Objects.Remove(g);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
                    if (c is MonoBehaviour m) { Coroutines.StopAll(m); Invokes.Cancel(m, null); }
                    if (c.awakened) Call(c, "OnDestroy");
                    c.destroyed = true;
                    c.go?.components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject) Call(obj, "OnDestroy");
                    obj.destroyed = true;
                    break;
            }
        }
    }
}
