using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Loads and saves the career (GameData) and the settings as JSON files in
    /// Application.persistentDataPath: one save a game mode and slot, and one settings file.
    /// </summary>
    public static class DataManager
    {
        private const string SETTINGS_FILE = "settings.json";

        /// <summary>
        /// Raised once a load has put a save into GameData.Current.
        /// </summary>
        public static event Action OnLoadedAll;

        public static int CurrentSaveSlot { get; private set; }

        // [Serializable] classes are written field by field, private fields included, the way the
        // engine serializes them; lists are replaced on load, not appended to.
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Formatting = Formatting.Indented
        };

        private static string SavePath(GameMode mode) => Path.Combine(Application.persistentDataPath, $"{mode}_{CurrentSaveSlot}.json");

        private static string SettingsPath => Path.Combine(Application.persistentDataPath, SETTINGS_FILE);

        /// <summary>
        /// Starts a new game of the mode in the current slot and writes it, replacing any save there.
        /// </summary>
        public static void NewGame(GameMode mode)
        {
            GameData.Current = new GameData(mode);
            SaveGame(mode);
        }

        /// <summary>
        /// Forgets the career in memory without writing it; GameData.Current is null until the next
        /// load or new game.
        /// </summary>
        public static void CloseGame()
        {
            GameData.Current = null;
        }

        /// <summary>
        /// Reads the mode's save into GameData.Current and raises OnLoadedAll; the returned task
        /// fails with FileNotFoundException when the slot has no save. Saves are small and are read
        /// and written on the calling (main) thread, so a load never overlaps a save and never
        /// replaces the career after the caller's frame.
        /// </summary>
        public static async Task LoadAllAsync(GameMode mode)
        {
            string path = SavePath(mode);
            if (!File.Exists(path))
                throw new FileNotFoundException($"No {mode} save in slot {CurrentSaveSlot}", path);

            string json = File.ReadAllText(path);
            GameData data = JsonConvert.DeserializeObject<GameData>(json, jsonSettings);
            GameData.Current = data ?? throw new InvalidDataException($"Empty save: {path}");

            OnLoadedAll?.Invoke();
        }

        public static async Task SaveGameAsync(GameMode mode)
        {
            SaveGame(mode);
        }

        internal static void SaveGame(GameMode mode)
        {
            File.WriteAllText(SavePath(mode), JsonConvert.SerializeObject(GameData.Current, jsonSettings));
        }

        public static bool TryLoadSettings(out SettingsData settings)
        {
            settings = null;
            if (!File.Exists(SettingsPath))
                return false;

            try
            {
                settings = JsonConvert.DeserializeObject<SettingsData>(File.ReadAllText(SettingsPath), jsonSettings);
            }
            catch (JsonException)
            {
                return false;
            }
            return settings != null;
        }
    }
}
