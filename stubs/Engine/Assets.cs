// Stand-in extra (CONTRACT.md): ScriptableObject assets read from <output>/Data/<path>.json.
// Fields are filled by name (public and [SerializeField], base classes too); a Sprite, AudioClip or
// other plain asset takes a name (a blank object of that name); a ScriptableObject field takes a
// path loaded the same way (or an inline object); other [Serializable] classes are JSON objects;
// enums are names or numbers. A "$type" entry names a subclass to create. Loaded assets are shared
// by path, as the engine shares an asset, until EngineLoop.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Assets
    {
        private static readonly Dictionary<string, ScriptableObject> loaded = new Dictionary<string, ScriptableObject>(StringComparer.Ordinal);

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Data");

        public static T Load<T>(string path) where T : ScriptableObject => (T)Load(typeof(T), path);

        public static ScriptableObject Load(Type type, string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (path.EndsWith(".json")) path = path.Substring(0, path.Length - 5);
            lock (loaded)
            {
                if (loaded.TryGetValue(path, out var known)) return known;
                var file = Path.Combine(Root, path + ".json");
                if (!File.Exists(file)) throw new FileNotFoundException("Assets.Load: no asset " + file, file);
                var json = JObject.Parse(File.ReadAllText(file));
                var so = Create(type, json, path);
                so.name = Path.GetFileName(path);
                loaded[path] = so;
                Populate(so, json, path);
                ScriptableObject.Awaken(so);
                return so;
            }
        }

        public static T[] LoadAll<T>(string folder) where T : ScriptableObject
        {
            var dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*.json").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => Load<T>(folder.TrimEnd('/') + "/" + n)).ToArray();
        }

        internal static void Reset() { lock (loaded) loaded.Clear(); }

        private static ScriptableObject Create(Type type, JObject json, string path)
        {
            var named = json["$type"]?.ToString();
            if (named != null)
            {
                var t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(ScriptableObject.SafeTypes)
                    .FirstOrDefault(x => (x.FullName == named || x.Name == named) && type.IsAssignableFrom(x));
                type = t ?? throw new InvalidDataException("Assets.Load: " + path + ": no type " + named);
            }
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        private static void Populate(object target, JObject json, string where)
        {
            foreach (var p in json.Properties())
            {
                if (p.Name == "$type") continue;
                var f = Serialized.FindField(target.GetType(), p.Name);
                if (f != null && !f.IsInitOnly) { f.SetValue(target, Read(p.Value, f.FieldType, where + "." + p.Name)); continue; }
                var prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop != null && prop.CanWrite) { prop.SetValue(target, Read(p.Value, prop.PropertyType, where + "." + p.Name)); continue; }
                Debug.LogWarning("Assets: " + where + ": " + target.GetType().Name + " has no field '" + p.Name + "'");
            }
        }

        private static object Read(JToken token, Type type, string where)
        {
            if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (token.Type == JTokenType.String) return Load(type, token.ToString());
                var so = Create(type, (JObject)token, where);
                Populate(so, (JObject)token, where);
                ScriptableObject.Awaken(so);
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
                var o = (Object)Activator.CreateInstance(type, true);
                o.name = token.ToString();
                return o;
            }
            if (type.IsArray)
            {
                var items = token as JArray ?? new JArray(token);
                var arr = Array.CreateInstance(type.GetElementType(), items.Count);
                for (var i = 0; i < items.Count; i++) arr.SetValue(Read(items[i], type.GetElementType(), where + "[" + i + "]"), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                var i = 0;
                foreach (var item in token as JArray ?? new JArray(token)) list.Add(Read(item, type.GetGenericArguments()[0], where + "[" + i++ + "]"));
                return list;
            }
            if (token is JObject obj && !type.IsPrimitive && type != typeof(string) && !typeof(IDictionary).IsAssignableFrom(type) && type.Namespace != "System")
            {
                var target = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? (type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type))
                    : Activator.CreateInstance(type, true);
                Populate(target, obj, where);
                return target;
            }
            return token.ToObject(type);
        }
    }
}
