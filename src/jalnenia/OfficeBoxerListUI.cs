/*
 * Rebuilds the roster text on every activation, one block per owned boxer, before the
 * LayoutController activation runs.
 */
namespace jalnenia
{
    using System.Linq;
    using System.Text;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The agency's roster: each owned boxer's rank, energy, stress, stats and the week's
    /// schedule. Escape or the back button returns to the office.
    /// </summary>
    public class OfficeBoxerListUI : LayoutController
    {
        [SerializeField] private TMP_Text listText;

        public override void OnActivated()
        {
            // The text is refreshed before the base activation.
            Refresh();
            base.OnActivated();
        }

        private void Refresh()
        {
            StringBuilder sb = new StringBuilder();

            foreach (Boxer boxer in GameData.GetOwnedBoxers())
            {
                sb.Append(boxer.ShowBoxerStats()).AppendLine();
                // Energy and stress are rounded to whole numbers by the "0" format.
                sb.Append(LocalizationManager.RealtimeTextLocalization("Rank")).Append(": ").Append(boxer.GetBoxerRank())
                    .Append("  ").Append(LocalizationManager.RealtimeTextLocalization("Energy")).Append(": ").Append(boxer.GetEnergy().ToString("0"))
                    .Append("  ").Append(LocalizationManager.RealtimeTextLocalization("Stress")).Append(": ").Append(boxer.GetStress().ToString("0")).AppendLine();

                Training[] schedule = boxer.GetScheduledTrainings();
                // A boxer with no schedule gets no schedule line. Empty slots print "-", so two
                // trainings with an empty middle slot give "name, -, name".
                if (schedule != null)
                    sb.Append(LocalizationManager.RealtimeTextLocalization("Schedule")).Append(": ")
                        .Append(string.Join(", ", schedule.Select(t => t == null ? "-" : WorkoutName(t.workout)))).AppendLine();

                // A blank line separates boxers; TrimEnd removes the last one.
                sb.AppendLine();
            }

            // No owned boxers leaves the builder empty, which shows the localized no-boxers
            // message.
            listText.text = sb.Length == 0 ? LocalizationManager.RealtimeTextLocalization("No boxers in the agency.") : sb.ToString().TrimEnd();
        }

        private static string WorkoutName(WorkoutType workout)
        {
            // Uses the first StatsTrainingSO with this workout. It falls back to the enum name
            // when there is no match or the name is empty.
            StatsTrainingSO so = App.BoxersManager.StatsTrainings.FirstOrDefault(x => x.workout == workout);
            return so != null && !string.IsNullOrEmpty(so.trainingName) ? so.trainingName : workout.ToString();
        }
    }
}
