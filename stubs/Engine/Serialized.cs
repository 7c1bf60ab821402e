// Stand-in extra (CONTRACT.md): what a scene file would set on a component's serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Serialized
    {
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Sets a field by name (private ones included, base classes walked), converting numbers, enums and collections.</summary>
        public static void Set(object target, string field, object value)
        {
            var f = FindField(target.GetType(), field);
            if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
            var p = target.GetType().GetProperty(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p == null || !p.CanWrite) throw new ArgumentException("Serialized.Set: " + target.GetType().Name + " has no field '" + field + "'");
            p.SetValue(target, Convert(value, p.PropertyType));
        }

        public static T Get<T>(object target, string field)
        {
            var f = FindField(target.GetType(), field);
            if (f != null) return (T)f.GetValue(target);
            var p = target.GetType().GetProperty(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p == null) throw new ArgumentException("Serialized.Get: " + target.GetType().Name + " has no field '" + field + "'");
            return (T)p.GetValue(target);
        }

        /// <summary>
        /// Fills the component's unset [SerializeField] fields of GameObject or Component type with a blank
        /// child object named after the field carrying that type, or with the nearest ancestor (itself
        /// included) that already carries it. Arrays and lists are left alone.
        /// </summary>
        public static void Fill(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (!f.IsDefined(typeof(SerializeField)) || f.IsInitOnly) continue;
                    var ft = f.FieldType;
                    if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                    if (f.GetValue(c) is Object existing && existing) continue;
                    f.SetValue(c, Blank(c, f.Name, ft));
                }
        }

        private static object Blank(Component owner, string name, Type type)
        {
            if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(RectTransform))
                for (var t = owner.transform; t != null; t = t.parent)
                {
                    var found = t.gameObject.GetComponent(type);
                    if (found != null) return found;
                }
            if (type.IsAbstract && Life.Concrete(type).IsAbstract) return null;
            var child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return child;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return child.transform;
            return child.AddComponent(type);
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Fields);
                if (f != null) return f;
            }
            return null;
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (type == typeof(Sprite) && value is string n) return new Sprite(n);
            if (type.IsArray && value is IEnumerable items && !(value is string))
            {
                var list = items.Cast<object>().ToList();
                var arr = Array.CreateInstance(type.GetElementType(), list.Count);
                for (var i = 0; i < list.Count; i++) arr.SetValue(Convert(list[i], type.GetElementType()), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable more && !(value is string))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in more) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            var under = Nullable.GetUnderlyingType(type);
            if (under != null) return Convert(value, under);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }
    }
}
