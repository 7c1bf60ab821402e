using System;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Holds the gym's workouts (on the App object) and makes new boxers.
    /// </summary>
    public class BoxersManager : MonoBehaviour
    {
        // Attribute range of a new boxer, by tier: lowest value, then the width of the range.
        private const int TIER_STAT_STEP = 15;
        private const int TIER_STAT_BASE = 10;
        private const int TIER_STAT_WIDTH = 20;

        [SerializeField] private StatsTrainingSO[] statsTrainings;
        [SerializeField] private string[] maleFirstNames = { "Rocky", "Marcus", "Diego", "Tommy", "Andre", "Viktor", "Kenji", "Samuel" };
        [SerializeField] private string[] femaleFirstNames = { "Maria", "Jade", "Keiko", "Alicia", "Nadia", "Rosa", "Tanya", "Grace" };
        [SerializeField] private string[] lastNames = { "Walker", "Santos", "Okafor", "Kowalski", "Reyes", "Tanaka", "Brennan", "Duval" };

        public StatsTrainingSO[] StatsTrainings => statsTrainings;

        /// <summary>
        /// A new boxer of the tier, with attributes drawn from the tier's range (Amateur 10-30,
        /// each tier 15 higher, at most 100). Blank names are drawn from the name lists. A rival is
        /// not managed by the player. Sex and stance are random unless forced; every workout of
        /// the gym (rest included) unlocked at the tier is available.
        /// </summary>
        public Boxer GenerateBoxer(BoxerTier tier, string firstName, string lastName, bool isRival, bool forceFemale, bool forceMale, bool forceOrthodox)
        {
            bool isFemale = forceFemale || (!forceMale && UnityEngine.Random.Range(0, 2) == 1);

            if (string.IsNullOrEmpty(firstName))
                firstName = Pick(isFemale ? femaleFirstNames : maleFirstNames);
            if (string.IsNullOrEmpty(lastName))
                lastName = Pick(lastNames);

            Boxer boxer = new Boxer(firstName, lastName, tier, isFemale, !isRival);

            int low = TIER_STAT_BASE + (int)tier * TIER_STAT_STEP;
            boxer.SetStats(RollStat(low), RollStat(low), RollStat(low), RollStat(low), RollStat(low), RollStat(low), RollStat(low),
                (int)tier * 20 + UnityEngine.Random.Range(0, 11));

            Array archetypes = Enum.GetValues(typeof(BoxerArchetype));
            boxer.SetBoxerArchetype((BoxerArchetype)archetypes.GetValue(UnityEngine.Random.Range(0, archetypes.Length)));

            // The arm parts decide the stance: part 2 on either arm fights orthodox.
            BoxerCustomization look = boxer.GetBoxerCustomization();
            look.head.partIndex = UnityEngine.Random.Range(0, 4);
            look.hair.partIndex = UnityEngine.Random.Range(0, 6);
            look.hair.colorIndex = UnityEngine.Random.Range(0, 20);
            look.body.colorIndex = UnityEngine.Random.Range(0, 6);
            look.gloves.colorIndex = UnityEngine.Random.Range(0, 20);
            look.trunks.colorIndex = UnityEngine.Random.Range(0, 20);
            look.boots.colorIndex = UnityEngine.Random.Range(0, 20);
            look.sportsbra.partIndex = isFemale ? 1 : 0;
            look.sportsbra.colorIndex = UnityEngine.Random.Range(0, 20);
            look.tattooArm.partIndex = UnityEngine.Random.Range(0, 3);
            look.bandagesArm.partIndex = forceOrthodox ? 2 : UnityEngine.Random.Range(0, 3);
            boxer.SetOrthodox(look.tattooArm.partIndex == 2 || look.bandagesArm.partIndex == 2);

            if (statsTrainings != null)
            {
                foreach (StatsTrainingSO training in statsTrainings)
                {
                    // Fight and skill-training days are booked elsewhere, not picked as workouts.
                    bool isWorkout = training.workout != WorkoutType.FightDay && training.workout != WorkoutType.SkillTraining;
                    if (isWorkout && training.unlockTier <= tier)
                        boxer.AddAvailableWorkout((int)training.workout);
                }
            }

            return boxer;
        }

        private static int RollStat(int low)
        {
            return Math.Min(100, low + UnityEngine.Random.Range(0, TIER_STAT_WIDTH + 1));
        }

        private static string Pick(string[] names)
        {
            return names[UnityEngine.Random.Range(0, names.Length)];
        }
    }
}
