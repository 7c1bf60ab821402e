namespace jalnenia
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The daily events. A new day may start one of the events that qualify today (by chance, or
    /// by name for an audience poll's winner); the event found is activated on the spot.
    /// </summary>
    public static class DailyEventManager
    {
        /// <summary>Chance that a new day starts an event, when any qualifies.</summary>
        public const float DailyChance = 0.25f;

        public static readonly DailyEvent SkillTrainingDiscount = new SkillTrainingDiscount();
        public static readonly DailyEvent AGoodNightsSleep = new AGoodNightsSleep();
        public static readonly DailyEvent AnEerieFeeling = new AnEerieFeeling();
        public static readonly DailyEvent SkillTrainingPriceHike = new SkillTrainingPriceHike();
        public static readonly DailyEvent TrinketJane = new DailyEvent_TrinketJane();
        public static readonly DailyEvent LocalPartnership = new LocalPartnership();
        public static readonly DailyEvent StyleExperimentation = new DailyEvent_StyleExperimentation();

        private static readonly DailyEvent[] events =
        {
            SkillTrainingDiscount, AGoodNightsSleep, AnEerieFeeling, SkillTrainingPriceHike,
            TrinketJane, LocalPartnership, StyleExperimentation
        };

        public static void GetQualifiedDailyEvents(out List<DailyEvent> qualifiedEvents)
        {
            qualifiedEvents = events.Where(ev => ev.Qualifies()).ToList();
        }

        /// <summary>
        /// Rolls for today's event and activates one of the qualified events at random.
        /// </summary>
        public static bool TryGetDailyEvent(out DailyEvent ev)
        {
            ev = null;

            if (UnityEngine.Random.value >= DailyChance)
                return false;

            GetQualifiedDailyEvents(out List<DailyEvent> qualifiedEvents);

            if (qualifiedEvents.Count == 0)
                return false;

            ev = qualifiedEvents[UnityEngine.Random.Range(0, qualifiedEvents.Count)];
            ev.Activate();
            return true;
        }

        /// <summary>
        /// Finds the event by its Name (what a poll shows) or Identifier and activates it when it
        /// qualifies today; false when unknown or its requirements are not met.
        /// </summary>
        public static bool TryGetDailyEvent(string name, out DailyEvent ev)
        {
            ev = events.FirstOrDefault(e => e.Name == name || e.Identifier == name);

            if (ev == null || !ev.Qualifies())
            {
                ev = null;
                return false;
            }

            ev.Activate();
            return true;
        }
    }
}
