// Stand-in for the Unity engine: Object.Instantiate. Copies an object with its children and
// components; serialized fields (public or [SerializeField]; all fields of engine components) are
// copied, references to objects inside the original pointing into the copy, collections remapped,
// [Serializable] plain classes deep-copied, other references shared.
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

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject g: return CloneTree(g, parent, out _);
                case Transform t: { CloneTree(t.gameObject, parent, out var map); return (Object)map[t]; }
                case Component c: { CloneTree(c.gameObject, parent, out var map); return (Object)map[c]; }
                case ScriptableObject so:
                {
                    var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    CopyFields(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                    copy.name = so.name + "(Clone)";
                    ScriptableObject.Awaken(copy);
                    return copy;
                }
                default:
                {
                    var copy = original.ShallowCopy();
                    copy.name = original.name + "(Clone)";
                    return copy;
                }
            }
        }

        internal static void Place(Object copy, Vector3 position, Quaternion rotation)
        {
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t == null) return;
            t.position = position;
            t.rotation = rotation;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Life.Suspended++;
            try
            {
                root = Build(original, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component src && !(src is Transform))
                    {
                        var dst = (Component)pair.Value;
                        if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
                        CopyFields(src, dst, map);
                    }
                root.name = original.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
            }
            finally { Life.Suspended--; }
            Life.SyncTree(root);
            return root;
        }

        private static GameObject Build(GameObject src, Dictionary<object, object> map)
        {
            var copy = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            copy.SetActiveSilently(src.activeSelf);
            map[src] = copy;
            var st = (RectTransform)src.transform;
            var ct = (RectTransform)copy.transform;
            map[st] = ct;
            ct.localPos = st.localPos; ct.localEuler = st.localEuler; ct.scale = st.scale;
            ct.sizeDelta = st.sizeDelta; ct.anchorMin = st.anchorMin; ct.anchorMax = st.anchorMax; ct.pivot = st.pivot;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachSilently(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cc = Build(child.gameObject, map);
                cc.transform.parentTransform = ct;
                ct.children.Add(cc.transform);
            }
            return copy;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsCopied(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference)));

        private static bool IsCopied(FieldInfo f)
        {
            if (f.IsLiteral || f.IsInitOnly) return false;
            if (f.DeclaringType.Assembly == engine) return !f.IsNotSerialized;
            return IsSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && CanSerialize(f.FieldType);
        }

        private static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsGenericType || t == typeof(object)) return false;
            return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is UnityEventBase e) return e.CopyWith(x => map.TryGetValue(x, out var m) ? m : x);
            if (v is Delegate d) return UnityEventBase.Repoint(d, x => map.TryGetValue(x, out var m) ? m : x);
            if (depth > 10) return v;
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
            if (t.IsValueType || ((t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false)) && t.Assembly != typeof(object).Assembly && !(v is IEnumerable)))
            {
                if (map.TryGetValue(v, out var done)) return done;
                var copy = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
                if (!t.IsValueType) map[v] = copy;
                for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (t.IsValueType || IsCopied(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        private static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }
}
