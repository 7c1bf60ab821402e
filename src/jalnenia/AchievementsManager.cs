/*
 * Reads the achievement list from a JSON file under the app's base directory on first use and
 * caches it in a static field. Name lookups search that cache, and unlocks are passed to an
 * AchievementsNotification under the App object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The game's achievements, read from Data/Achievements/Achievements.json.
    /// </summary>
    public static class AchievementsManager
    {
        private static List<Achievement> achievements;

        /// <summary>
        /// Every read goes through Load, so the first access of either member performs the file
        /// read.
        /// </summary>
        public static IReadOnlyList<Achievement> Achievements => Load();

        public static Achievement GetAchievement(string name)
        {
            // The match is exact and case-sensitive. With duplicate names, the first in file order
            // wins; an unknown name logs a warning and returns null.
            Achievement achievement = Load().FirstOrDefault(a => a.Name == name);
            if (achievement == null)
                Debug.LogWarning("Unknown achievement: " + name);
            return achievement;
        }

        /// <summary>
        /// Shows the notification of the App object (queued while another one is showing).
        /// </summary>
        internal static void OnUnlocked(Achievement achievement)
        {
            Debug.Log("Achievement unlocked: " + achievement.Name);
            GameObject app = App.AppObject;
            // The search includes inactive children, so a hidden notification is still found. With
            // no App object or no notification, only the log line happens.
            AchievementsNotification notification = app != null ? app.GetComponentInChildren<AchievementsNotification>(true) : null;
            if (notification != null)
                notification.Setup(achievement);
        }

        private static List<Achievement> Load()
        {
            if (achievements == null)
            {
                // A missing file gives an empty list that is cached like a loaded one, so the file
                // is not checked again during the run.
                string path = Path.Combine(AppContext.BaseDirectory, "Data", "Achievements", "Achievements.json");
                achievements = File.Exists(path)
                    ? JsonConvert.DeserializeObject<List<Achievement>>(File.ReadAllText(path))
                    : new List<Achievement>();
            }
            return achievements;
        }
    }
}
