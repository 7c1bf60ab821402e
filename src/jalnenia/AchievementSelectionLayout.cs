namespace jalnenia
{
    using System.Text;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The achievements: each one's name, what it asks and the progress towards it, unlocked ones
    /// marked. Escape or the back button returns to the office.
    /// </summary>
    public class AchievementSelectionLayout : LayoutController
    {
        [SerializeField] private TMP_Text listText;

        public override void OnActivated()
        {
            Refresh();
            base.OnActivated();
        }

        private void Refresh()
        {
            StringBuilder sb = new StringBuilder();

            foreach (Achievement achievement in AchievementsManager.Achievements)
            {
                sb.Append(achievement.IsUnlocked ? "[x] " : "[ ] ")
                    .Append(LocalizationManager.RealtimeTextLocalization(achievement.Name));
                if (!string.IsNullOrEmpty(achievement.Description))
                    sb.Append(" - ").Append(LocalizationManager.RealtimeTextLocalization(achievement.Description));
                sb.Append(" (").Append(achievement.Progress).Append('/').Append(achievement.Goal).Append(')').AppendLine();
            }

            listText.text = sb.ToString().TrimEnd();
        }
    }
}
