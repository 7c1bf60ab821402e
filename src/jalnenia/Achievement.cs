using System;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// An achievement with its goal; progress is kept in PlayerPrefs (achievements belong to the
    /// player, not to a career) and only ever grows.
    /// </summary>
    [Serializable]
    public class Achievement
    {
        public string Name;
        public string Description;
        public int Goal = 1;

        private string Key => "Achievement_" + Name;

        public int Progress => PlayerPrefs.GetInt(Key, 0);
        public bool IsUnlocked => Progress >= Goal;

        /// <summary>
        /// Raises the progress to the given value (capped at the goal); reaching the goal shows the
        /// notification once.
        /// </summary>
        public void SetProgressIfHigher(int progress)
        {
            int current = Progress;
            int capped = Math.Min(progress, Goal);
            if (capped <= current)
                return;

            PlayerPrefs.SetInt(Key, capped);
            PlayerPrefs.Save();

            if (capped >= Goal)
                AchievementsManager.OnUnlocked(this);
        }
    }
}
