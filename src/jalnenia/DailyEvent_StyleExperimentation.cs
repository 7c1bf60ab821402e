namespace jalnenia
{
    using System;
    using System.Linq;

    /// <summary>
    /// The next match within the week decides the experiment: a win raises the boxer's weakest
    /// stat by 2, a loss lowers it by 1. The match uses the event up.
    /// </summary>
    public class DailyEvent_StyleExperimentation : DailyEvent
    {
        private const float WinGain = 2f;
        private const float LossPenalty = -1f;

        public DailyEvent_StyleExperimentation()
            : base("StyleExperimentation", "Style Experimentation",
                  "Your boxers try out a new style. Win the next match and the weakest stat improves; lose and it suffers.", 7)
        {
        }

        /// <summary>
        /// Only when a fight is booked within the coming week.
        /// </summary>
        public override bool Qualifies()
        {
            LocalDate today = GameData.GetCurrentDate();
            LocalDate weekEnd = today + 7;
            return base.Qualifies() && GameData.GetCalendar().Any(cal =>
                cal.calendarEvent == CalendarEventType.FightEvent && cal.date >= today && weekEnd >= cal.date);
        }

        public static void OnMatchFinished(Boxer boxer, bool won)
        {
            DailyEvent ev = DailyEventManager.StyleExperimentation;

            if (boxer == null || !ev.IsActive() || !GameData.GetOwnedBoxers().Contains(boxer))
                return;

            TrainingAttribute weakest = (TrainingAttribute)Enum.Parse(typeof(TrainingAttribute), boxer.GetLowestStatType().ToString());
            boxer.AddStatValue(weakest, won ? WinGain : LossPenalty);
            ev.ResetSavedData();
        }
    }
}
