using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The gym: the stat-training pages (boxer list, week schedule, presets) and the skill-training
    /// page. layouts[0] is StatTrainingFirstLayout, [1] StatTrainingSecondLayout, [2]
    /// StatTrainingPresetLayout and [3] SkillTrainingLayout, opened from the first page. Going back
    /// from the first page saves the career (outside story mode) and returns to the office.
    /// </summary>
    public class GymSceneController : SceneController
    {
        [Header("SCHEDULE SPRITES")]
        [SerializeField] private Sprite restDaySprite;
        [SerializeField] private Sprite fightDaySprite;
        [SerializeField] private Sprite skillTrainingSprite;

        [Header("SKILL TRAINING")]
        [SerializeField] private BoxerSkillPrefixSO[] skillPrefixes;
        [SerializeField] private BoxerSkillSuffixSO[] skillSuffixes;

        private readonly List<BoxerSkillPrefixSO> availablePrefixes = new List<BoxerSkillPrefixSO>();
        private readonly List<BoxerSkillSuffixSO> availableSuffixes = new List<BoxerSkillSuffixSO>();
        private Skill chosenSkill;

        public StatTrainingFirstLayout statTrainingFirstLayout => layouts[0] as StatTrainingFirstLayout;
        public StatTrainingSecondLayout statTrainingSecondLayout => layouts[1] as StatTrainingSecondLayout;
        public StatTrainingPresetLayout statTrainingPresetLayout => layouts[2] as StatTrainingPresetLayout;
        public SkillTrainingLayout skillTrainingLayout => layouts[3] as SkillTrainingLayout;

        public Boxer SelectedBoxer { get; set; }
        public Sprite RestDaySprite => restDaySprite;
        public Sprite FightDaySprite => fightDaySprite;
        public Sprite SkillTrainingSprite => skillTrainingSprite;

        /// <summary>
        /// Cleared by a page that keeps focus (an open workout list, the preset page); Back then
        /// stays on the page.
        /// </summary>
        public bool CanBackPreviousLayout { get; set; } = true;

        public override void GoToPreviousLayout()
        {
            currentLayout.Back();

            if (!CanBackPreviousLayout)
                return;

            if (currentLayout == statTrainingFirstLayout)
            {
                // The money moved by the gym is kept with the schedules it paid for.
                if (GameData.GetGameMode() != GameMode.StoryMode)
                {
                    GameData.Save();
                }
                App.AudioManager.PlaySfx("UI back 2");
                App.GameManager.UnloadAndGo(SceneName.Office);
                return;
            }

            base.GoToPreviousLayout();
        }

        public void GoToStatTrainingSecondPage(Boxer boxer)
        {
            SelectedBoxer = boxer;
            ChangeLayout(statTrainingSecondLayout);
            statTrainingSecondLayout.Init(boxer);
        }

        public void GoToStatPresetPage(Boxer boxer)
        {
            SelectedBoxer = boxer;
            // The preset page leaves only through its own Load or Exit.
            CanBackPreviousLayout = false;
            ChangeLayout(statTrainingPresetLayout);
            statTrainingPresetLayout.Initialize(boxer);
        }

        /// <summary>
        /// Opens the skill-training page from the first page's button.
        /// </summary>
        public void GoToSkillTrainingPage()
        {
            ChangeLayout(skillTrainingLayout);
            // The boxer list selects its first row as it opens; the page highlights that row again
            // after its tutorial or an alert.
            skillTrainingLayout.LastSelection = App.InputManager.GetCurrentSelection();
        }

        /// <summary>The gym runs one skill training at a time: any skill-training day today.</summary>
        public bool HasSkillTrainingToday()
        {
            LocalDate today = GameData.GetCurrentDate();
            return GameData.GetCalendar().Any(e => e.calendarEvent == CalendarEventType.SkillTrainingEvent && e.date == today);
        }

        /// <summary>
        /// True when the selected boxer has a fight between today and six days ahead, in the
        /// calendar or as a fight day of the schedule.
        /// </summary>
        public bool CheckFightSchedule()
        {
            LocalDate today = GameData.GetCurrentDate();
            LocalDate lastDay = today + 6;
            bool booked = GameData.GetCalendar().Any(e => e.calendarEvent == CalendarEventType.FightEvent
                && e.date >= today && e.date <= lastDay
                && (e.fight == null || e.fight.scheduledBoxerId == SelectedBoxer.GetId()));

            return booked || SelectedBoxer.GetScheduledTrainings().Any(t => t != null && t.workout == WorkoutType.FightDay);
        }

        /// <summary>
        /// One skill per tier: a skill learned, or in training, at the boxer's current rank.
        /// </summary>
        public bool HasSkillInCurrentTier()
        {
            BoxerTier rank = SelectedBoxer.GetBoxerRank();
            Skill inTraining = SelectedBoxer.GetSkillInTraining();
            if (inTraining != null && inTraining.tier == rank)
                return true;

            IList<Skill> innateSkills = SelectedBoxer.GetInnateSkills();
            return innateSkills != null && innateSkills.Any(s => s.tier == rank);
        }

        /// <summary>
        /// Gathers the prefixes and suffixes whose stat requirement the selected boxer meets; true
        /// when there is at least one of each.
        /// </summary>
        public bool CheckAvailableSkills()
        {
            availablePrefixes.Clear();
            availableSuffixes.Clear();

            foreach (BoxerSkillPrefixSO skill in skillPrefixes)
            {
                Utils.AddSkills(availablePrefixes, skill, skill.statRequirement, skill.requirementAmount, SelectedBoxer);
            }

            foreach (BoxerSkillSuffixSO skill in skillSuffixes)
            {
                Utils.AddSkills(availableSuffixes, skill, skill.statRequirement, skill.requirementAmount, SelectedBoxer);
            }

            return availablePrefixes.Count > 0 && availableSuffixes.Count > 0;
        }

        /// <summary>
        /// Draws a prefix and a suffix among those CheckAvailableSkills gathered, skipping pairs
        /// the boxer already knows; null when every pair is known. The draw is kept for
        /// ScheduleSkillTraining.
        /// </summary>
        public Skill GetRandomChosenSkill()
        {
            chosenSkill = null;
            IList<Skill> innateSkills = SelectedBoxer.GetInnateSkills();

            var candidates = new List<Skill>();
            foreach (var prefix in availablePrefixes.Distinct())
            {
                foreach (var suffix in availableSuffixes.Distinct())
                {
                    bool known = innateSkills != null && innateSkills.Any(s => s.prefix == prefix.prefix && s.suffix == suffix.suffix);
                    if (!known)
                    {
                        candidates.Add(new Skill { prefix = prefix.prefix, suffix = suffix.suffix });
                    }
                }
            }

            if (candidates.Count == 0)
                return null;

            chosenSkill = candidates[Random.Range(0, candidates.Count)];
            Debug.Log("Chosen skill: " + chosenSkill.prefix + " " + chosenSkill.suffix);
            return chosenSkill;
        }

        /// <summary>
        /// Books the drawn skill for the selected boxer: a skill-training event on each of the seven
        /// days from today (replacing stat-training events), every day of the schedule a skill day
        /// (workouts already paid for are refunded), and the skill kept on the boxer until the week
        /// is done.
        /// </summary>
        public void ScheduleSkillTraining()
        {
            if (chosenSkill == null)
                return;

            LocalDate currentDate = GameData.GetCurrentDate();
            LocalDate futureDate = currentDate.GetDeepCopy();
            var trainingEvents = new List<CalendarEvent>();
            for (int i = 0; i < 7; i++)
            {
                if (i > 0)
                {
                    futureDate++;
                }
                trainingEvents.Add(new CalendarEvent(futureDate.GetDeepCopy(), CalendarEventType.SkillTrainingEvent));
            }

            List<CalendarEvent> eventCalendar = GameData.GetCalendar().Where(c => c.date >= currentDate && c.date <= futureDate).ToList();
            foreach (var statTrainingEvent in eventCalendar.Where(e => e.calendarEvent == CalendarEventType.StatTrainingEvent))
            {
                GameData.RemoveCalendarEvent(statTrainingEvent);
            }

            foreach (var trainingEvent in trainingEvents)
            {
                GameData.AddCalendarEvent(trainingEvent);
            }

            Training[] schedule = SelectedBoxer.GetScheduledTrainings();
            for (int i = 0; i < schedule.Length; i++)
            {
                if (schedule[i] != null && schedule[i].workout != WorkoutType.RestDay && schedule[i].workout != WorkoutType.SkillTraining)
                {
                    App.GameManager.CreditMoney(statTrainingPresetLayout.CalculateCost(schedule[i]));
                }
                schedule[i] = new Training(WorkoutType.SkillTraining);
            }
            SelectedBoxer.SetTrainingsSchedule(schedule);

            chosenSkill.tier = SelectedBoxer.GetBoxerRank();
            SelectedBoxer.SetSkillInTraining(chosenSkill);
            chosenSkill = null;

            if (GameData.GetGameMode() != GameMode.StoryMode)
            {
                GameData.Save();
            }
            Debug.Log("Skill training scheduled for " + SelectedBoxer.GetFullName());
        }
    }
}
