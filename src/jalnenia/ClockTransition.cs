namespace jalnenia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The clock-out overlay. Each step ends one day of the career: every owned boxer does the
    /// day's scheduled training, the schedule moves on a day, the daily flags reset, the date moves
    /// on and the staff's working day is set. GameData.DaysToClockOut counts the days still to
    /// end, so a clock-out cut short resumes when the office loads. When all are done the office
    /// starts the new day.
    /// </summary>
    public class ClockTransition : MonoBehaviour
    {
        [SerializeField] private GameObject overlay;
        [SerializeField] private TMP_Text dateText;
        [SerializeField] private float secondsPerDay = 1f;

        /// <summary>A minor increase or the minor decrease is half the gym's gain.</summary>
        private const float MinorFactor = 0.5f;

        private static readonly List<string> dayReport = new List<string>();

        /// <summary>What the last clock-out did, one line a boxer a day, for the summary report.</summary>
        public static IReadOnlyList<string> DayReport => dayReport;

        private bool isRunning;

        public void StartClockTransition(OfficeSceneController controller, int days = 1)
        {
            if (isRunning)
                return;

            GameData.DaysToClockOut = Mathf.Max(1, days);
            GameData.Save();
            StartCoroutine(Transition(controller));
        }

        private IEnumerator Transition(OfficeSceneController controller)
        {
            isRunning = true;
            controller.isCurrentlyClockingOut = true;
            controller.BlockInput = true;
            dayReport.Clear();

            if (overlay != null)
                overlay.SetActive(true);

            while (GameData.DaysToClockOut > 0)
            {
                ShowDate();
                yield return new WaitForSeconds(secondsPerDay);

                EndDay();
                GameData.DaysToClockOut--;
                GameData.Save();
                ShowDate();
            }

            yield return new WaitForSeconds(secondsPerDay * 0.5f);

            if (overlay != null)
                overlay.SetActive(false);

            isRunning = false;
            controller.isCurrentlyClockingOut = false;
            controller.StartNewDay();
        }

        private void ShowDate()
        {
            if (dateText != null)
                dateText.text = DateCurrencyUI.FormatDate(GameData.GetCurrentDate());
        }

        public static bool IsWorkout(WorkoutType workout)
        {
            return workout != WorkoutType.RestDay && workout != WorkoutType.FightDay && workout != WorkoutType.SkillTraining;
        }

        private static void EndDay()
        {
            List<Boxer> boxers = GameData.GetOwnedBoxers().ToList();

            foreach (Boxer boxer in boxers)
                DoScheduledDay(boxer);

            GameData.SetCurrentDate(GameData.GetCurrentDate() + 1);

            SetStaffWorkingDay();

            foreach (Boxer boxer in boxers)
                CheckUnlockedWorkouts(boxer);
        }

        private static void DoScheduledDay(Boxer boxer)
        {
            Training[] schedule = boxer.GetScheduledTrainings();
            float energyBefore = boxer.GetEnergy();
            string done = "No training";
            string statChanges = "";

            if (schedule != null && schedule.Length > 0 && schedule[0] != null)
            {
                Training today = schedule[0];

                switch (today.workout)
                {
                    case WorkoutType.RestDay:
                        done = "Rest day";
                        boxer.AddEnergy(Mathf.RoundToInt(Mathf.Abs(App.GameManager.ENERGY_GAIN_PER_REST)));
                        break;
                    case WorkoutType.FightDay:
                        done = "Fight day";
                        break;
                    case WorkoutType.SkillTraining:
                        done = "Skill training";
                        boxer.AddEnergy(-Mathf.RoundToInt(Mathf.Abs(App.GameManager.ENERGY_DECREASE_PER_SKILL)));
                        // The skill is learned at the end of the last skill-training day.
                        if (schedule.Length < 2 || schedule[1] == null || schedule[1].workout != WorkoutType.SkillTraining)
                            FinishSkillTraining(boxer);
                        break;
                    default:
                        done = WorkoutName(today.workout);
                        statChanges = DoWorkout(boxer, today);
                        boxer.AddEnergy(-Mathf.RoundToInt(WorkoutEnergyDrain(0)));
                        break;
                }

                // The schedule moves on a day; the new last day is a rest day.
                Training[] next = new Training[schedule.Length];
                for (int i = 0; i < schedule.Length - 1; i++)
                    next[i] = schedule[i + 1];
                next[schedule.Length - 1] = new Training(WorkoutType.RestDay);
                boxer.SetTrainingsSchedule(next);
            }

            boxer.SetTreatment(false);
            boxer.SetTherapy(false);

            string report = $"{boxer.GetFullName()}: {done}";
            if (statChanges.Length > 0)
                report += $" ({statChanges})";
            report += $". Energy {energyBefore:0} -> {boxer.GetEnergy():0}";
            dayReport.Add(report);
        }

        /// <summary>
        /// The same drain the gym shows for a workout on that day of the schedule: the base drain,
        /// 4 more with Jeanne Patel hired and working, day 0 halved during a good night's sleep.
        /// </summary>
        internal static float WorkoutEnergyDrain(int day)
        {
            Trainer trainer = GameData.GetTrainer();
            float drain = Mathf.Abs(App.GameManager.ENERGY_DECREASE_PER_WORKOUT) + (trainer != null && trainer.name == "Jeanne Patel" && trainer.IsHiredAndWorking ? 4 : 0);

            if (day == 0 && DailyEventManager.AGoodNightsSleep.IsActive())
                drain /= 2f;

            return drain;
        }

        /// <summary>
        /// The workout's major increase gains the gym's point gain, its minor increase half of it,
        /// and its minor decrease loses half of it. A training that carries no attributes takes
        /// them from its workout's StatsTrainingSO.
        /// </summary>
        private static string DoWorkout(Boxer boxer, Training training)
        {
            TrainingAttribute major = training.majorIncrease;
            TrainingAttribute minor = training.minorIncrease;
            TrainingAttribute decrease = training.minorDecrease;

            if (major == TrainingAttribute.Null && minor == TrainingAttribute.Null && decrease == TrainingAttribute.Null)
            {
                StatsTrainingSO so = App.BoxersManager.StatsTrainings.FirstOrDefault(x => x.workout == training.workout);
                if (so != null)
                {
                    major = so.majorIncrease;
                    minor = so.minorIncrease;
                    decrease = so.minorDecrease;
                }
            }

            Facilities gym = GameData.GetGym();
            float gain = Mathf.Max(1, gym != null ? gym.pointGain : 0);

            List<string> changes = new List<string>();
            ChangeStat(boxer, major, gain, changes);
            ChangeStat(boxer, minor, gain * MinorFactor, changes);
            ChangeStat(boxer, decrease, -gain * MinorFactor, changes);
            return string.Join(", ", changes);
        }

        private static void ChangeStat(Boxer boxer, TrainingAttribute attribute, float amount, List<string> changes)
        {
            if (attribute == TrainingAttribute.Null)
                return;

            float before = boxer.GetStatValueByBoxerAttributes(attribute);
            boxer.AddStatValue(attribute, amount);
            float change = boxer.GetStatValueByBoxerAttributes(attribute) - before;
            changes.Add($"{attribute} {(change >= 0 ? "+" : "")}{change:0.#}");
        }

        private static void FinishSkillTraining(Boxer boxer)
        {
            Skill skill = boxer.GetSkillInTraining();

            if (skill == null)
                return;

            boxer.AddInnateSkill(skill);
            boxer.SetSkillInTraining(null);

            GameData.AddLearnedSkillNotification(new LearnedSkillNotification
            {
                firstName = boxer.GetName(),
                lastName = boxer.GetSurName(),
                skillName = $"{skill.prefix} {skill.suffix}".Trim(),
                skillDescription = LocalizationManager.RealtimeTextLocalization("A new innate skill, always at work in the ring.")
            });
        }

        /// <summary>
        /// Hired staff work on weekdays and are off on Saturdays and Sundays.
        /// </summary>
        private static void SetStaffWorkingDay()
        {
            DayOfWeek day = GameData.GetCurrentDate().ToDateTime().DayOfWeek;
            bool workingDay = day != DayOfWeek.Saturday && day != DayOfWeek.Sunday;

            Staff[] staffs = { GameData.GetTrainer(), GameData.GetDoctor(), GameData.GetTherapist(), GameData.GetSecretary(), GameData.GetManager() };

            foreach (Staff staff in staffs)
            {
                if (staff != null && staff.isHired)
                    staff.isWorking = workingDay;
            }
        }

        /// <summary>
        /// A workout becomes available once the boxer's rank reaches its unlock tier.
        /// </summary>
        private static void CheckUnlockedWorkouts(Boxer boxer)
        {
            List<int> available = boxer.GetAvailableWorkouts();

            foreach (StatsTrainingSO so in App.BoxersManager.StatsTrainings)
            {
                if (!IsWorkout(so.workout) || (available != null && available.Contains((int)so.workout)) || boxer.GetBoxerRank() < so.unlockTier)
                    continue;

                boxer.AddAvailableWorkout((int)so.workout);
                GameData.AddUnlockedTraining(new UnlockedTrainingNotification
                {
                    boxerName = boxer.GetFullName(),
                    workoutName = so.trainingName
                });
            }
        }

        private static string WorkoutName(WorkoutType workout)
        {
            StatsTrainingSO so = App.BoxersManager.StatsTrainings.FirstOrDefault(x => x.workout == workout);
            return so != null && !string.IsNullOrEmpty(so.trainingName) ? so.trainingName : workout.ToString();
        }
    }
}
