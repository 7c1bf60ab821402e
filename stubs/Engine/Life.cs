// Stand-in for the Unity engine: the object registry and the lifecycle. Awake when a component's
// object is active (else at its first activation), OnEnable/OnDisable as activation changes, Start
// before the first Update, Update/LateUpdate each frame, OnDestroy. Lifecycle methods are found by
// name on the most-derived class, whatever their access. While a scene builds (or an object is
// copied), Awake/OnEnable wait until it is done, as when the engine loads a scene.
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
        internal static readonly List<Object> PendingDestroys = new List<Object>();
        internal static int Suspended;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            foreach (var g in Objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            Objects.Clear();
            PendingDestroys.Clear();
            Suspended = 0;
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls the method if the object has it; a Start that returns IEnumerator runs as a coroutine.</summary>
        internal static void Call(Object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return;
            try
            {
                if (m.Invoke(target, null) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable in line with its object's activation.</summary>
        internal static void Sync(Component c)
        {
            if (Suspended > 0 || c.destroyed) return;
            if (c.go.activeInHierarchy && !c.awakened)
            {
                c.awakened = true;
                Call(c, "Awake");
            }
            var on = c is Behaviour b && b.isActiveAndEnabled && !c.destroyed;
            if (on != c.enabledCalled)
            {
                c.enabledCalled = on;
                Call(c, on ? "OnEnable" : "OnDisable");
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

        private static List<MonoBehaviour> Behaviours() => Objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void RunStarts()
        {
            foreach (var m in Behaviours())
                if (!m.started && m.awakened && !m.destroyed && m.isActiveAndEnabled) { m.started = true; Call(m, "Start"); }
        }

        internal static void RunPhase(string name)
        {
            foreach (var m in Behaviours())
                if (m.started && !m.destroyed && m.isActiveAndEnabled) Call(m, name);
        }

        internal static void Quit()
        {
            foreach (var m in Behaviours()) if (m.awakened) Call(m, "OnApplicationQuit");
        }

        internal static void RunDestroys()
        {
            var due = PendingDestroys.ToArray();
            PendingDestroys.Clear();
            foreach (var o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                g.transform.parentTransform?.children.Remove(g.transform);
                g.transform.destroyed = true;
                Objects.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
                if (c is MonoBehaviour m) Coroutines.StopAll(m);
                if (c.awakened) Call(c, "OnDestroy");
                c.go.components.Remove(c);
            }
            obj.destroyed = true;
        }
    }
}
