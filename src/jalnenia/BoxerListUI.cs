/*
 * Rebuilds one button row per owned boxer each time the list is enabled, and destroys the rows
 * when it is disabled. Update polls the input manager's current selection and raises
 * OnBoxerSelected once for each newly selected row. The reported field stops the same row from
 * firing again on every frame. A click stores the selection, reports the boxer and submits the
 * nearest LayoutController above this object. Labels come from Describe, and
 * UpdateTrainingSchedule refreshes them in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// The list of the agency's boxers, one button a boxer showing the name and the week's schedule.
    /// Selecting a row (keys or pointer) reports its boxer through OnBoxerSelected; clicking it also
    /// submits the layout the list belongs to.
    /// </summary>
    public class BoxerListUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private Transform content;

        public Action<Boxer> OnBoxerSelected;

        /// <summary>
        /// Rows are kept in GetOwnedBoxers order, which the up and down navigation follows.
        /// </summary>
        private readonly List<(Button row, TMP_Text label, Boxer boxer)> rows = new List<(Button, TMP_Text, Boxer)>();
        /// <summary>
        /// The row last passed to OnBoxerSelected. It is cleared on disable, so after reopening the
        /// list the current selection is reported again.
        /// </summary>
        private GameObject reported;

        public void SetTitle(string title)
        {
            titleText.text = title;
        }

        private void OnEnable()
        {
            Build();
        }

        private void OnDisable()
        {
            // Destroy takes effect at the end of the frame, but the list is cleared now, so a
            // re-enable builds fresh rows.
            foreach (var entry in rows)
                Destroy(entry.row.gameObject);
            rows.Clear();
            reported = null;
        }

        private void Update()
        {
            // With no listener, nothing is marked as reported, so a listener attached later still
            // receives the current selection.
            if (App.InputManager == null || OnBoxerSelected == null)
                return;

            GameObject selected = App.InputManager.GetCurrentSelection();
            if (selected == null || selected == reported)
                return;

            // A selection outside this list leaves reported unchanged and fires nothing.
            foreach (var entry in rows)
            {
                if (entry.row.gameObject == selected)
                {
                    reported = selected;
                    OnBoxerSelected(entry.boxer);
                    return;
                }
            }
        }

        /// <summary>
        /// Rewrites each row's schedule, after a training was scheduled.
        /// </summary>
        public void UpdateTrainingSchedule()
        {
            // Only the labels are rewritten; a boxer added or removed after Build shows only once
            // the list is disabled and enabled again.
            foreach (var entry in rows)
                entry.label.text = Describe(entry.boxer);
        }

        private void Build()
        {
            // Without a content transform, the rows go under this object.
            Transform parent = content != null ? content : transform;
            // Without current game data, the list stays empty.
            List<Boxer> boxers = GameData.Current != null ? GameData.GetOwnedBoxers() : new List<Boxer>();

            foreach (Boxer boxer in boxers)
            {
                // Rows are named by position: Boxer_0, Boxer_1 and so on.
                var rowObject = new GameObject("Boxer_" + rows.Count);
                rowObject.transform.SetParent(parent, false);
                Button row = rowObject.AddComponent<Button>();

                var labelObject = new GameObject("Label");
                labelObject.transform.SetParent(rowObject.transform, false);
                TMP_Text label = labelObject.AddComponent<TextMeshProUGUI>();
                label.text = Describe(boxer);

                Boxer rowBoxer = boxer;
                row.onClick.AddListener(() => OnClickRow(row, rowBoxer));
                rows.Add((row, label, boxer));
            }

            // Up and down move along the rows.
            for (int i = 0; i < rows.Count; i++)
            {
                Navigation navigation = rows[i].row.navigation;
                // The first row has no up target and the last has no down target, so moving does
                // not wrap around.
                navigation.selectOnUp = i > 0 ? rows[i - 1].row : null;
                navigation.selectOnDown = i < rows.Count - 1 ? rows[i + 1].row : null;
                rows[i].row.navigation = navigation;
            }

            // Storing the first row puts key input at the top of the list.
            if (rows.Count > 0 && App.InputManager != null)
                App.InputManager.StoreSelection(rows[0].row.gameObject);
        }

        private void OnClickRow(Button row, Boxer boxer)
        {
            // Marking the row as reported before raising the event keeps Update from reporting the
            // same row again on the next frame.
            App.InputManager?.StoreSelection(row.gameObject);
            reported = row.gameObject;
            OnBoxerSelected?.Invoke(boxer);

            // The walk starts at this object itself and submits only the first LayoutController it
            // finds, or none.
            for (Transform t = transform; t != null; t = t.parent)
            {
                LayoutController layout = t.GetComponent<LayoutController>();
                if (layout != null)
                {
                    layout.Submit();
                    return;
                }
            }
        }

        /// <summary>
        /// Builds text such as "First Last | 80 / 100 | Rest Skill Fight ...", and a null day in
        /// the week shows as "-".
        /// </summary>
        private static string Describe(Boxer boxer)
        {
            var text = new StringBuilder(boxer.GetFullName());
            text.Append(" | ").Append(boxer.GetEnergy()).Append(" / 100 |");
            Training[] trainings = boxer.GetScheduledTrainings();
            if (trainings != null)
            {
                foreach (Training training in trainings)
                    text.Append(' ').Append(training != null ? ShortName(training.workout) : "-");
            }
            return text.ToString();
        }

        private static string ShortName(WorkoutType workout)
        {
            switch (workout)
            {
                case WorkoutType.RestDay:
                    return "Rest";
                case WorkoutType.FightDay:
                    return "Fight";
                case WorkoutType.SkillTraining:
                    return "Skill";
                default:
                    // Any other workout is shown by its enum name.
                    return workout.ToString();
            }
        }
    }
}
