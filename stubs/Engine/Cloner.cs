// Stand-in for the Unity engine: Object.Instantiate. Copies the object with its children and
// components: serialized fields (public or [SerializeField]; every field of engine components),
// references to objects inside the original pointing into the copy, arrays and lists copied,
// [Serializable] classes deep-copied, other references shared. Awake/OnEnable run on the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly engine = typeof(Object).Assembly;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? ((Component)original).gameObject;
            GameObject root;
            Life.Suspended++;
            try
            {
                root = Build(source, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component src && !(src is Transform))
                    {
                        if (src is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
                        CopyFields(src, pair.Value, src.GetType(), map, 0);
                    }
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
            }
            finally { Life.Suspended--; }
            Life.SyncTree(root);
            return (Object)map[original];
        }

        private static GameObject Build(GameObject src, Dictionary<object, object> map)
        {
            var copy = new GameObject(src.name) { tag = src.tag };
            copy.SetActiveSilently(src.activeSelf);
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform.localPos = src.transform.localPos;
            copy.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = copy;
                copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var ct = Build(child.gameObject, map).transform;
                ct.parentTransform = copy.transform;
                copy.transform.children.Add(ct);
            }
            return copy;
        }

        private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (type.IsValueType || Copied(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        internal static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        private static bool Copied(FieldInfo f) => !f.IsInitOnly && !f.IsNotSerialized &&
            (f.DeclaringType.Assembly == engine || Serialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType));

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is UnityEventBase e) return e.CopyWith(x => map.TryGetValue(x, out var m) ? m : x);
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10 || map.TryGetValue(v, out var seen) && (v = seen) != null) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (var i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                var copy = RuntimeHelpers.GetUninitializedObject(t);
                if (!t.IsValueType) map[v] = copy;
                CopyFields(v, copy, t, map, depth + 1);
                return copy;
            }
            // Any other reference, such as a Dictionary or a class without [Serializable], is
            // shared with the original here; Unity does not serialize such fields, so its copy
            // keeps only what the field initializer gives.
            return v;
        }
    }
}
