// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json in Application.persistentDataPath
// (written at each change).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                        values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
                            : p.Value.Type == JTokenType.Float ? p.Value.Value<float>() : (object)p.Value.ToString();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (gate) return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (gate) return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetFloat(string key, float value) => Put(key, value);
        public static void SetString(string key, string value) => Put(key, value ?? "");
        public static void DeleteKey(string key) { lock (gate) { Values.Remove(key); Save(); } }
        public static void DeleteAll() { lock (gate) { Values.Clear(); Save(); } }

        public static void Save()
        {
            lock (gate)
            {
                var o = new JObject();
                foreach (var kv in Values) o[kv.Key] = JToken.FromObject(kv.Value);
                File.WriteAllText(loadedFrom, o.ToString());
            }
        }

        private static void Put(string key, object value) { lock (gate) { Values[key] = value; Save(); } }
        internal static void ResetCache() { lock (gate) { values = null; loadedFrom = null; } }
    }
}
