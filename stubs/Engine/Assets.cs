// Stand-in extra: ScriptableObject assets read from <output>/Data/<path>.json, fields
// filled by name (public and [SerializeField], base classes too). A Sprite takes a name (a blank
// sprite of that name); a ScriptableObject field takes a path loaded the same way; other classes
// are JSON objects; enums are names or numbers. An asset loaded twice is the same object, as in
// the engine, until EngineLoop.Reset.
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
        private static readonly Dictionary<string, ScriptableObject> loaded = new Dictionary<string, ScriptableObject>();

        public static T Load<T>(string path) where T : ScriptableObject => (T)Load(typeof(T), path);

        public static T[] LoadAll<T>(string folder) where T : ScriptableObject =>
            Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data", folder), "*.json").Select(Path.GetFileNameWithoutExtension)
                .OrderBy(n => n, StringComparer.Ordinal).Select(n => Load<T>(folder + "/" + n)).ToArray();

        internal static void Reset() => loaded.Clear();

        private static ScriptableObject Load(Type type, string path)
        {
            if (loaded.TryGetValue(path, out var known)) return known;
            var json = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", path + ".json")));
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = Path.GetFileName(path);
            loaded[path] = so;
            Populate(so, json, path);
            ScriptableObject.Awaken(so);
            return so;
        }

        private static void Populate(object target, JObject json, string where)
        {
            foreach (var p in json.Properties())
            {
                var f = Serialized.FindField(target.GetType(), p.Name);
                if (f == null) Debug.LogWarning("Assets: " + where + ": " + target.GetType().Name + " has no field '" + p.Name + "'");
                else f.SetValue(target, Read(p.Value, f.FieldType, where + "." + p.Name));
            }
        }

        private static object Read(JToken token, Type type, string where)
        {
            if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Load(type, token.ToString());
            if (type == typeof(Sprite)) return new Sprite(token.ToString());
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = ((JArray)token).Select((item, i) => Read(item, element, where + "[" + i + "]")).ToList();
                var result = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (var i = 0; i < items.Count; i++) if (type.IsArray) result[i] = items[i]; else result.Add(items[i]);
                return result;
            }
            if (token is JObject obj && type.Namespace != "System" && !typeof(IDictionary).IsAssignableFrom(type))
            {
                var target = type.IsValueType ? Activator.CreateInstance(type)
                    : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                Populate(target, obj, where);
                return target;
            }
            return token.ToObject(type);
        }
    }
}
