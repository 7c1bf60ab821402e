// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> values;
        private static string loadedFrom;

        private static Dictionary<string, JToken> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values != null && loadedFrom == path) return values;
                loadedFrom = path;
                values = new Dictionary<string, JToken>();
                if (File.Exists(path))
                    foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties()) values[p.Name] = p.Value;
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Every set and delete here rewrites the whole file at once, whereas Unity keeps changes
        /// in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save() => File.WriteAllText(loadedFrom ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), new JObject(new List<JProperty>(MakeProps())).ToString());

        private static IEnumerable<JProperty> MakeProps() { foreach (var kv in Values) yield return new JProperty(kv.Key, kv.Value); }
        internal static void ResetCache() { values = null; loadedFrom = null; }
    }
}
