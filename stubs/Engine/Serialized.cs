// Stand-in extra: what a scene file sets on a component's serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Serialized
    {
        /// <summary>Sets a field by name (private ones and base classes' too), converting numbers, enums and collections.</summary>
        public static void Set(object target, string field, object value)
        {
            var f = FindField(target.GetType(), field) ?? throw new ArgumentException(target.GetType().Name + " has no field '" + field + "'");
            f.SetValue(target, Convert(value, f.FieldType));
        }

        /// <summary>
        /// Fills the component's unset [SerializeField] fields of GameObject or Component type with the
        /// nearest ancestor (itself included) carrying that type, else a blank child named after the
        /// field carrying it. Arrays and lists are left alone.
        /// </summary>
        public static void Fill(Component c)
        {
            for (var t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (!f.IsDefined(typeof(SerializeField)) || ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft) || (Object)f.GetValue(c)) continue;
                    object found = null;
                    if (ft != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(ft))
                        for (var p = c.transform; p != null && found == null; p = p.parent) found = p.gameObject.GetComponent(ft);
                    if (found == null)
                    {
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(c.transform, false);
                        found = ft == typeof(GameObject) ? child : (object)child.AddComponent(ft);
                    }
                    f.SetValue(c, found);
                }
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (type == typeof(Sprite) && value is string name) return new Sprite(name);
            if (value is IEnumerable items && !(value is string))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = items.Cast<object>().Select(i => Convert(i, element)).ToList();
                if (!type.IsArray) { var l = (IList)Activator.CreateInstance(type); list.ForEach(i => l.Add(i)); return l; }
                var arr = Array.CreateInstance(element, list.Count);
                for (var i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
                return arr;
            }
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
