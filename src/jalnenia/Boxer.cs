/*
 * Holds one boxer's whole career state in a serializable class, reached through getter and setter
 * methods. The seven attributes are separate float fields. Callers pick one through a
 * BoxerAttributes switch, and a TrainingAttribute is matched to a BoxerAttributes member by its
 * name. Energy and stress are ints that only change through the clamping Add methods. The live
 * week and the three presets are seven-entry Training arrays that are stored and returned by
 * reference. Fight dates and the last fight date are kept as deep copies of what callers pass in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A boxer of the career, owned or rival: attributes (0-100), energy and stress (0-100), rank,
    /// looks, the week's training schedule and three saved presets, fight dates and results.
    /// </summary>
    [Serializable]
    public class Boxer
    {
        public const int DAYS_IN_SCHEDULE = 7;
        /// <summary>
        /// presetTrainings is filled with three explicit rest weeks rather than from this constant.
        /// </summary>
        public const int PRESETS = 3;

        /// <summary>
        /// A fresh GUID in "N" form, 32 hex digits without hyphens, is made for every new instance.
        /// </summary>
        private string id = Guid.NewGuid().ToString("N");
        private string firstName = "";
        private string lastName = "";

        private float strength;
        private float blocking;
        private float endurance;
        private float footwork;
        private float accuracy;
        private float speed;
        private float technique;
        private float reputation;
        /// <summary>
        /// Set only by UpdatePreviousReputation, as a snapshot of reputation.
        /// </summary>
        private float previousReputation;

        /// <summary>
        /// Stored as ints although the getters return float, and kept within 0-100 because
        /// AddEnergy and AddStress are the only writers.
        /// </summary>
        private int energy = 100;
        private int stress;

        private BoxerTier rank;
        private bool isFemale;
        private bool isOrthodox;
        private BoxerCustomization customization = new BoxerCustomization();
        private BoxerArchetype archetype;
        private bool managedByPlayer;
        private List<Skill> innateSkills = new List<Skill>();
        private Skill skillInTraining;
        /// <summary>
        /// The default of 1 leaves the attributes unchanged in the next fight.
        /// </summary>
        private float statModifierOnNextFight = 1f;
        private float spoiledAmount;

        /// <summary>
        /// Each instance builds its own arrays, so editing one boxer's week never touches another
        /// boxer's.
        /// </summary>
        private Training[] trainings = RestWeek();
        private List<Training[]> presetTrainings = new List<Training[]> { RestWeek(), RestWeek(), RestWeek() };
        /// <summary>
        /// Holds WorkoutType values cast to int, and AddAvailableWorkout keeps them unique.
        /// </summary>
        private List<int> availableWorkouts = new List<int>();

        private List<LocalDate> fightDates = new List<LocalDate>();
        private List<string> tournamentsWon = new List<string>();
        private bool treatmentDone;
        private bool therapyDone;
        private bool welcomed;
        private bool congratulated;
        /// <summary>
        /// Starts as a new LocalDate rather than null, so it can be read before any fight.
        /// </summary>
        private LocalDate lastFightDate = new LocalDate();
        /// <summary>
        /// Null until SetLastMatchResults is first called.
        /// </summary>
        private BoxerMatchResults lastMatchResults;

        public Boxer()
        {
        }

        /// <summary>
        /// Attributes start at 0 and energy at 100, and isOrthodox stays false, which
        /// ShowBoxerStats prints as "Southpaw".
        /// </summary>
        public Boxer(string firstName, string lastName, BoxerTier rank, bool isFemale, bool managedByPlayer)
        {
            this.firstName = firstName;
            this.lastName = lastName;
            this.rank = rank;
            this.isFemale = isFemale;
            this.managedByPlayer = managedByPlayer;
        }

        /// <summary>
        /// Every call creates a new array and new Training objects, so no two weeks share entries.
        /// </summary>
        private static Training[] RestWeek()
        {
            Training[] week = new Training[DAYS_IN_SCHEDULE];
            for (int i = 0; i < week.Length; i++)
                week[i] = new Training(WorkoutType.RestDay);
            return week;
        }

        public string GetId() => id;
        public string GetName() => firstName;
        public string GetSurName() => lastName;
        /// <summary>
        /// A null or empty surname gives just the first name, with no trailing space.
        /// </summary>
        public string GetFullName() => string.IsNullOrEmpty(lastName) ? firstName : firstName + " " + lastName;
        public void SetName(string name) => firstName = name;
        public void SetSurName(string surName) => lastName = surName;

        public float GetEnergy() => energy;
        /// <summary>
        /// For example, 95 + 10 gives 100 and 5 - 20 gives 0, so a negative amount spends energy.
        /// </summary>
        public void AddEnergy(int amount) => energy = Math.Clamp(energy + amount, 0, 100);
        public float GetStress() => stress;
        public void AddStress(int amount) => stress = Math.Clamp(stress + amount, 0, 100);

        public BoxerTier GetBoxerRank() => rank;
        public void SetBoxerRank(BoxerTier value) => rank = value;
        public bool GetIsFemale() => isFemale;
        public bool IsOrthodox() => isOrthodox;
        public void SetOrthodox(bool value) => isOrthodox = value;
        public BoxerCustomization GetBoxerCustomization() => customization;
        public void SetBoxerCustomization(BoxerCustomization c) => customization = c;
        public BoxerArchetype GetBoxerArchetype() => archetype;
        internal void SetBoxerArchetype(BoxerArchetype value) => archetype = value;
        public bool GetManagedByPlayer() => managedByPlayer;
        public IList<Skill> GetInnateSkills() => innateSkills;
        public void AddInnateSkill(Skill skill) => innateSkills.Add(skill);

        /// <summary>
        /// The skill being trained on the booked skill-training days; null when none.
        /// </summary>
        public Skill GetSkillInTraining() => skillInTraining;
        public void SetSkillInTraining(Skill skill) => skillInTraining = skill;

        /// <summary>
        /// Multiplies every attribute in the next fight (1 = unchanged); reset after the fight.
        /// </summary>
        public float GetStatModifierOnNextFight() => statModifierOnNextFight;
        public void SetStatModifierOnNextFight(float value) => statModifierOnNextFight = value;

        public float GetSpoiledAmount() => spoiledAmount;

        #region Attributes
        public float GetStrength() => strength;
        public float GetBlocking() => blocking;
        public float GetEndurance() => endurance;
        public float GetFootwork() => footwork;
        public float GetAccuracy() => accuracy;
        public float GetSpeed() => speed;
        public float GetTechnique() => technique;
        public float GetReputation() => reputation;

        /// <summary>
        /// Reputation is not a BoxerAttributes member, so it and any other value fall to the
        /// default and return 0.
        /// </summary>
        public float GetStatValueByBoxerAttributes(BoxerAttributes attribute)
        {
            switch (attribute)
            {
                case BoxerAttributes.Strength: return strength;
                case BoxerAttributes.Blocking: return blocking;
                case BoxerAttributes.Endurance: return endurance;
                case BoxerAttributes.Footwork: return footwork;
                case BoxerAttributes.Accuracy: return accuracy;
                case BoxerAttributes.Speed: return speed;
                case BoxerAttributes.Technique: return technique;
                default: return 0;
            }
        }

        /// <summary>
        /// The attribute a workout changes; 0 for TrainingAttribute.Null.
        /// </summary>
        public float GetStatValueByBoxerAttributes(TrainingAttribute attribute)
        {
            return TryGetBoxerAttribute(attribute, out BoxerAttributes stat) ? GetStatValueByBoxerAttributes(stat) : 0;
        }

        /// <summary>
        /// Enum.Parse matches by name, so every TrainingAttribute other than Null needs a
        /// BoxerAttributes member with the same name, or Parse throws ArgumentException.
        /// </summary>
        private static bool TryGetBoxerAttribute(TrainingAttribute attribute, out BoxerAttributes stat)
        {
            stat = default;
            if (attribute == TrainingAttribute.Null)
                return false;
            stat = (BoxerAttributes)Enum.Parse(typeof(BoxerAttributes), attribute.ToString());
            return true;
        }

        public BoxerAttributes GetHighestStatType()
        {
            // The sort is stable, so a tie goes to the earlier member; when all attributes are 0
            // the result is Strength, and the same holds for GetLowestStatType.
            return AllAttributes().OrderByDescending(GetStatValueByBoxerAttributes).First();
        }

        public BoxerAttributes GetLowestStatType()
        {
            return AllAttributes().OrderBy(GetStatValueByBoxerAttributes).First();
        }

        /// <summary>
        /// Enum.GetValues returns the members in declaration order, which also sets the order of
        /// the lines in ShowBoxerStats.
        /// </summary>
        private static IEnumerable<BoxerAttributes> AllAttributes() => (BoxerAttributes[])Enum.GetValues(typeof(BoxerAttributes));

        public void UpdatePreviousReputation() => previousReputation = reputation;

        /// <summary>
        /// Keeps the attributes, reputation, energy and stress within 0-100.
        /// </summary>
        public void CheckStats()
        {
            // Goes through SetStats with the clamped values, and AddEnergy(0) and AddStress(0)
            // re-clamp the two ints the same way.
            SetStats(Clamp(strength), Clamp(blocking), Clamp(endurance), Clamp(footwork), Clamp(accuracy), Clamp(speed), Clamp(technique), Clamp(reputation));
            AddEnergy(0);
            AddStress(0);
        }

        public string ShowBoxerStats()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetFullName()).Append(" (").Append(isFemale ? "F" : "M").Append(", ")
                .Append(isOrthodox ? "Orthodox" : "Southpaw").Append(')').AppendLine();
            foreach (BoxerAttributes attribute in AllAttributes())
                sb.Append(attribute).Append(": ").Append(GetStatValueByBoxerAttributes(attribute).ToString("0.#")).AppendLine();
            sb.Append("Reputation: ").Append(reputation.ToString("0.#")).AppendLine();
            // Each skill prints as its prefix and suffix, for example "p1 s1, p2 s2", and an empty
            // list prints "none".
            sb.Append("Innate skills: ").Append(innateSkills.Count == 0 ? "none" : string.Join(", ", innateSkills.Select(s => s.prefix + " " + s.suffix)));
            return sb.ToString();
        }

        private static float Clamp(float value) => Mathf.Clamp(value, 0, 100);

        /// <summary>
        /// Writes the values as given, without clamping; CheckStats is what brings them back into
        /// range.
        /// </summary>
        internal void SetStats(float strength, float blocking, float endurance, float footwork, float accuracy, float speed, float technique, float reputation)
        {
            this.strength = strength;
            this.blocking = blocking;
            this.endurance = endurance;
            this.footwork = footwork;
            this.accuracy = accuracy;
            this.speed = speed;
            this.technique = technique;
            this.reputation = reputation;
        }
        /// <summary>
        /// Changes the attribute a workout trains, kept within 0-100; Null changes nothing.
        /// </summary>
        public void AddStatValue(TrainingAttribute attribute, float amount)
        {
            if (!TryGetBoxerAttribute(attribute, out BoxerAttributes stat))
                return;

            // Reads the current value, adds the amount, then clamps, so 98 + 5 gives 100 and 3 -
            // 10 gives 0.
            float value = Clamp(GetStatValueByBoxerAttributes(stat) + amount);
            switch (stat)
            {
                case BoxerAttributes.Strength: strength = value; break;
                case BoxerAttributes.Blocking: blocking = value; break;
                case BoxerAttributes.Endurance: endurance = value; break;
                case BoxerAttributes.Footwork: footwork = value; break;
                case BoxerAttributes.Accuracy: accuracy = value; break;
                case BoxerAttributes.Speed: speed = value; break;
                case BoxerAttributes.Technique: technique = value; break;
            }
        }

        public void AddReputation(float amount) => reputation = Clamp(reputation + amount);
        #endregion

        #region Schedule
        public bool IsScheduledForFight(LocalDate date) => fightDates.Contains(date);

        public void AddScheduleForFight(LocalDate date)
        {
            // Storing a deep copy means later changes to the caller's date object cannot move the
            // booking.
            if (!fightDates.Contains(date))
                fightDates.Add(date.GetDeepCopy());
        }

        /// <summary>
        /// Matches with the == operator, whereas AddScheduleForFight and IsScheduledForFight use
        /// Contains, which goes through Equals.
        /// </summary>
        public void RemoveScheduleForFight(LocalDate date) => fightDates.RemoveAll(d => d == date);

        /// <summary>
        /// The live seven-day schedule, today first.
        /// </summary>
        public Training[] GetScheduledTrainings() => trainings;

        /// <summary>
        /// Null clears the week back to rest days.
        /// </summary>
        public void SetTrainingsSchedule(Training[] trainings)
        {
            // Keeps the caller's array itself, so later edits to it change the schedule; the
            // length is not checked.
            this.trainings = trainings ?? RestWeek();
        }

        /// <summary>
        /// The index must be 0-2, or the List indexer throws ArgumentOutOfRangeException, and the
        /// stored array itself is returned.
        /// </summary>
        public Training[] GetPresetTrainings(int index) => presetTrainings[index];

        /// <summary>
        /// Stores the reference as given, and null is kept too, unlike in SetTrainingsSchedule.
        /// </summary>
        public void SetPresetTrainings(Training[] trainings, int index) => presetTrainings[index] = trainings;

        /// <summary>
        /// The workouts (WorkoutType values) this boxer may schedule.
        /// </summary>
        public List<int> GetAvailableWorkouts() => availableWorkouts;

        public void AddAvailableWorkout(int workout)
        {
            if (!availableWorkouts.Contains(workout))
                availableWorkouts.Add(workout);
        }
        #endregion

        #region Career
        public bool HasWonAnyTournament() => tournamentsWon.Count > 0;
        public bool HasWonTournament(string tournament) => tournamentsWon.Contains(tournament);
        /// <summary>
        /// No duplicate check is made, so a tournament won twice is listed twice.
        /// </summary>
        public void AddWonTournament(string tournament) => tournamentsWon.Add(tournament);

        public bool HasDoneTreatment() => treatmentDone;
        public void SetTreatment(bool value) => treatmentDone = value;
        public bool HasDoneTherapy() => therapyDone;
        public void SetTherapy(bool value) => therapyDone = value;

        public bool GetWelcomed() => welcomed;
        public void SetWelcomed(bool value) => welcomed = value;
        public bool GetCongratulated() => congratulated;
        public void SetCongratulated(bool value) => congratulated = value;

        public LocalDate GetLastFightDate() => lastFightDate;
        /// <summary>
        /// A deep copy, so the caller can keep reusing its date object.
        /// </summary>
        public void SetLastFightDate(LocalDate date) => lastFightDate = date.GetDeepCopy();
        public BoxerMatchResults GetLastMatchResults() => lastMatchResults;

        public void SetLastMatchResults(FightType fightType, FightResult fightResult)
        {
            // Creates a new object each time, so results handed out earlier are not changed.
            lastMatchResults = new BoxerMatchResults { fightType = fightType, fightResult = fightResult };
        }
        #endregion
    }
}
