/*
 * Builds one schedule row from a boxer. Setup stores the layout, writes the name and energy, then
 * gives each day an icon and a label chosen by its training's workout; stat workouts are looked up
 * in the boxers manager's training list. Scroll events are handed back to the stored layout, so
 * Setup must run before any scroll.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace jalnenia
{
    /// <summary>
    /// One boxer's row on the first stat-training page: the name, energy and the seven days of the
    /// schedule as icons. trainingItem is the selectable part of the row.
    /// </summary>
    public class TrainingScheduleItem : MonoBehaviour
    {
        public GameObject trainingItem;
        [SerializeField] private TMP_Text boxerNameText;
        [SerializeField] private TMP_Text energyText;
        [SerializeField] private Image[] dayImages;
        [SerializeField] private TMP_Text[] dayTexts;

        private StatTrainingFirstLayout layout;

        public void Setup(Boxer boxer, Sprite rest, Sprite fight, Sprite skill, StatTrainingFirstLayout layout)
        {
            this.layout = layout;
            boxerNameText.text = boxer.GetFullName();
            energyText.text = boxer.GetEnergy().ToString() + " / 100";

            Training[] trainings = boxer.GetScheduledTrainings();
            // Only days present in both arrays are drawn: with seven images and five trainings,
            // the last two images keep whatever sprite they already had.
            for (int i = 0; i < dayImages.Length && i < trainings.Length; i++)
            {
                // An empty day counts as a rest day.
                WorkoutType workout = trainings[i] != null ? trainings[i].workout : WorkoutType.RestDay;
                string dayName;
                switch (workout)
                {
                    case WorkoutType.RestDay:
                        dayImages[i].sprite = rest;
                        dayName = "Rest";
                        break;
                    case WorkoutType.FightDay:
                        dayImages[i].sprite = fight;
                        dayName = "Fight";
                        break;
                    case WorkoutType.SkillTraining:
                        dayImages[i].sprite = skill;
                        dayName = "Skill";
                        break;
                    default:
                        // Any other workout is matched by value against the stat trainings; with
                        // no match the day shows the rest icon and the plain enum name,
                        // unlocalized.
                        StatsTrainingSO so = App.BoxersManager.StatsTrainings.FirstOrDefault(x => x.workout == workout);
                        dayImages[i].sprite = so != null ? so.trainingImage : rest;
                        dayName = so != null ? LocalizationManager.RealtimeTextLocalization(so.trainingName) : workout.ToString();
                        break;
                }

                // Labels are optional: a null or shorter array just leaves those days without
                // text.
                if (dayTexts != null && i < dayTexts.Length)
                {
                    dayTexts[i].text = dayName;
                }
            }
        }

        public GameObject GetSelectableObj()
        {
            return trainingItem;
        }

        public int GetSiblingIndex()
        {
            return transform.GetSiblingIndex();
        }

        /// <summary>The wheel over a row scrolls the whole list.</summary>
        public void OnScroll(PointerEventData eventData)
        {
            // Throws a NullReferenceException if Setup has not run, since layout is only set
            // there.
            layout.OnScroll(eventData);
        }
    }
}
